/*
 * Controls one racer in the bobsled minigame. Initialize wires up the movement components on this
 * object. Each frame a downward ray tracks ground contact, the penguin animator is fed, and
 * steering is retuned from recent grounded speed and current propulsion. OnUpdate and OnDestroy do
 * nothing until Initialize has run, and lifecycle callbacks switch input on and off, with
 * isGameOver and hasFinished keeping later events from restarting it. After a respawn, propulsion
 * stays off until the first collision following OnRespawnComplete; finishing or a forced finish
 * brakes the sled, moves the camera and reports the player index through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using player;
using shared;
using shared.initialize;
using shared.move;
using UnityEngine;
using core;

namespace minigame.BobsledRunGame
{
	public class BobsledRunPlayer : MinigamePlayer, IActOnRespawn
	{
		/// <summary>
		/// Every MovementComponentBase on this object; enabling and disabling input loops over all
		/// of them.
		/// </summary>
		private List<MovementComponentBase> movementComponents;
		private bool hasBeenInitialized = false;

		protected Rigidbody myRigidbody;
		[SerializeField, Tooltip("The camera that chases this player, so that its splitscreen can be prepared.")]
		private Camera myCamera;
		public Camera MyCamera { get { return myCamera; } }
		private PropelForward propelForward;
		private Steer steerer;
		/// <summary>
		/// Steer's AngleDelta as found at Initialize, the base that FudgePlayerMovement scales by
		/// 2, 1.5 or 1.
		/// </summary>
		private float initialSteerRate;
		[SerializeField, Tooltip("Brings in the player model so that the head can be used.")]
		private IInitializeWithPlayerProfileContainer addPlayerObject;
		[SerializeField, Tooltip("This is the animator for the penguin model itself.")]
		protected Animator penguinAnimator;
		protected AnimatorTrackFloat penguinAnimatorTrackTurn;
		[SerializeField]
		private Transform introCameraTarget;
		[SerializeField]
		private CameraDriftyTrack cameraDriftyTrack;
		[SerializeField]
		private float maxPermittedUpwardAngleDegrees = 5f;
		public float MaxPermittedUpwardAngleDegrees { private get { return maxPermittedUpwardAngleDegrees; } set { maxPermittedUpwardAngleDegrees = value; } }
		[SerializeField, Tooltip("The camera will lerp to this position while its FOV lerps narrower.")]
		private Transform cameraPositionAfterFinishLine;
		protected bool hasFinished = false;
		private bool isGameOver = false;
		[SerializeField]
		private float cameraFOVTarget = 90f;

		/// <summary>
		/// Seconds since the ground ray last hit a GroundTag collider; IsOnGround is true only when
		/// the latest OnUpdate reset it to zero.
		/// </summary>
		private float timeOffOfGround = 0f;
		public virtual bool IsOnGround { get { return this.timeOffOfGround == 0f; } }
		private const float timeOffOfGroundToFlail_c = 0.5f;
		private bool hasJustRespawnedAndNotYetHitGround = false;

		public Callbacks.VInt reportEndingAnimationFinish { private get; set; }
		
		/// <summary>
		/// Speeds sampled on grounded updates, holding at most the ten most recent.
		/// </summary>
		private Queue<float> recentVelocities = new Queue<float>();
		protected virtual float GetGroundCastDistance { get { return 6f; } }

		[SerializeField, Tooltip("This will need to have its position shifted according to player index. Should not move with the player.")]
		private Transform audioSourceContainer;

		public void Awake()
		{
			this.myRigidbody = this.GetComponent<Rigidbody>();
			// centerOfMass is in local space, so this lowers it 0.65 units along the body's own
			// down axis, making the rigidbody harder to tip.
			this.myRigidbody.centerOfMass = this.myRigidbody.centerOfMass + Vector3.down * 0.65f;
		}

		/// <summary>
		/// Runs every OnUpdate. A slow average speed strengthens steering: an initial AngleDelta of
		/// 2 with an average of 8 gives 3. The steer dead zone values are chosen from
		/// propelForward's normalized value in three bands.
		/// </summary>
		protected virtual void FudgePlayerMovement()
		{
			if (this.IsOnGround && !this.isGameOver)
			{
				// Airborne updates add no sample, so the average keeps its last grounded value
				// while in the air.
				this.recentVelocities.Enqueue(this.myRigidbody.velocity.magnitude);
			}

			if (recentVelocities.Count > 10)
			{
				this.recentVelocities.Dequeue();
			}

			if (this.recentVelocities.Count > 0)
			{
				var averageVelocity = this.recentVelocities.Average();
				if (averageVelocity < 6f)
				{
					this.steerer.AngleDelta = this.initialSteerRate * 2f;
				}
				else if (averageVelocity < 12f)
				{
					this.steerer.AngleDelta = this.initialSteerRate * 1.5f;
				}
				else
				{
					this.steerer.AngleDelta = this.initialSteerRate;
				}
			}

			if (this.propelForward.NormalizedValue < 0.4f)
			{
				this.steerer.deadZoneNormalized = 0.4f;
				this.steerer.deadZoneMultiplier = 0f;
			}
			else if (this.propelForward.NormalizedValue < 0.6f)
			{
				this.steerer.deadZoneNormalized = 0.8f;
				this.steerer.deadZoneMultiplier = 0.4f;
			}
			else
			{
				this.steerer.deadZoneNormalized = 0f;
				this.steerer.deadZoneMultiplier = 0f;
			}
		}
		
		/// <summary>
		/// Gives index 0 the top-left quarter viewport, 1 top-right, 2 bottom-left and 3
		/// bottom-right, since viewport y runs up from the bottom; the drift track stays off until
		/// the intro camera enables it.
		/// </summary>
		protected virtual void InitializeAdditional(PlayerProfile controllingPlayer)
		{
			this.myCamera.rect = new Rect(controllingPlayer.PlayerIndex % 2 == 0 ? 0f : 0.5f, controllingPlayer.PlayerIndex < 2 ? 0.5f : 0f, 0.5f, 0.5f);
			this.cameraDriftyTrack.enabled = false;
		}

		public void Initialize(PlayerProfile controllingPlayer)
		{
			base.Initialize(controllingPlayer);
			this.movementComponents = new List<MovementComponentBase>(this.gameObject.GetComponents<MovementComponentBase>());

			for (int i = 0; i < this.movementComponents.Count; i++)
			{
				var movementComponent = this.movementComponents[i];
				// PropelForward gets the initializer that also takes the upward-angle check; every
				// other component gets the plain one.
				if (this.movementComponents[i] is PropelForward)
				{
					this.propelForward = movementComponent as PropelForward;
					this.propelForward.Initialize(controllingPlayer, () => IsWithinPermittedUpwardAngle());
				}
				else
				{
					this.movementComponents[i].Initialize(controllingPlayer);

					if (movementComponent is Steer)
					{
						var steer = movementComponent as Steer;
						this.steerer = steer;
						this.initialSteerRate = steer.AngleDelta;
					}
				}
			}

			this.GetComponentInChildren<SkinnedMeshRenderer>().RecolorMainTexture(
				controllingPlayer.GetPrimaryColor(), 
				/* recolorToWhiten */ Color.white,
				/* recolorToBlacken */ new Color32(255, 151, 25, 255),
				/* isOnPlayer */ true,
				/*overwritePreviouslyGeneratedTexture*/ true);

			// Initialize the player model
			addPlayerObject.Result.Initialize(this.playerProfile);
			this.characterAnimator = (this.addPlayerObject.Object as Component).gameObject.GetComponentInChildrenOrThrow<Animator>();
			this.characterAnimator.GetComponentInChildren<AnimatorAlerter>().enabled = false;
			this.characterAnimator.SetTrigger("HeadOnly");

			// We need to modify the child of the parent because children are used by taunt animations
			this.characterAnimator.transform.parent.GetComponentInChildren<Projector>().enabled = false;

			var playerFaceAnimator = this.characterAnimator.gameObject.GetComponentInChildrenOrThrow<PlayerFaceAnimator>();
			playerFaceAnimator.Initialize();

			// Feeds the penguin's Turn parameter from horizontal input; it is enabled and disabled
			// with the movement components and disposed in OnDestroy.
			this.penguinAnimatorTrackTurn = new AnimatorTrackFloat(this.penguinAnimator, this.playerProfile.OnHorizontalInput, 1, true, 0.5f, "Turn");

			// Shift x orientation
			var playerHeadTransform = (this.addPlayerObject.Object as Component).transform.GetChild(0);
			playerHeadTransform.localRotation = Quaternion.FromToRotation(Vector3.right, Vector3.up);
			playerHeadTransform.localScale = Vector3.one * 0.7f;

			// A random normalized start time on layer 0 keeps several penguins from animating in
			// step.
			this.penguinAnimator.Play(0, 0, core.Random.Range(0f, 1f));

			// Index 1 flips x, 2 flips y, 3 flips both, and 0 keeps the placed position.
			this.audioSourceContainer.position = audioSourceContainer.position.MultiplyBy(playerIndex % 2 == 1 ? -1 : 1, playerIndex / 2 == 1 ? -1 : 1, 1);

			this.hasBeenInitialized = true;
			
			this.InitializeAdditional(controllingPlayer);
		}

		public void OnDestroy()
		{
			if (!this.hasBeenInitialized)
			{
				return;
			}

			this.DisableInput();
			this.penguinAnimatorTrackTurn.Dispose();
		}

		/// <summary>
		/// Takes 1.9 seconds: the FOV widens from 30 to cameraFOVTarget in a parallel coroutine
		/// while this one waits on the position and rotation move.
		/// </summary>
		public IEnumerator DoIntroCamera()
		{
			var duration = 1.9f;
			var startFOV = 30f;
			
			// FOV
			this.StartCoroutine(Coroutines.LerpArbitrary<float>(
				(float f) => { this.myCamera.fieldOfView = f; },
				startFOV,
				cameraFOVTarget,
				false,
				duration,
				CoroutineLerps.Linear,
				null));

			// Position
			yield return this.StartCoroutine(Coroutines.LerpArbitrary<KeyValuePair<Vector3, Quaternion>>(
					(KeyValuePair<Vector3, Quaternion> t) => { this.myCamera.transform.position = t.Key; this.myCamera.transform.rotation = t.Value; },
					new KeyValuePair<Vector3, Quaternion>(this.myCamera.transform.position, myCamera.transform.rotation),
					new KeyValuePair<Vector3, Quaternion>(this.introCameraTarget.position, introCameraTarget.rotation),
					false,
					duration,
					(KeyValuePair<Vector3, Quaternion> from, KeyValuePair<Vector3, Quaternion> to, float t) => {
						// Height climbs to 5 above the start at t = 0.5, then falls from 5 above
						// the target to the target at t = 1; x stays at the start x and z is
						// smoothstepped.
						var reboundHeight = t < 0.5f ? from.Key.y + 5f * t * 2f : to.Key.y + 5f * (1f - (t - 0.5f) * 2f);
						var oddZInterpolate = CoroutineLerps.SmoothStep(from.Key.z, to.Key.z, t);
						var midpointRotation = from.Value * Quaternion.AngleAxis(90f, Vector3.right) * Quaternion.AngleAxis(90f, Vector3.forward);
						// A logistic remap applies to rotation only: 0.5 stays 0.5 and the ends
						// are pushed toward 0 and 1, so the turn is fastest mid-move as it passes
						// through a midpoint pose, the start rotation combined with 90 degree
						// turns about x and z.
						t = 1f / (1f + Mathf.Exp(-10f * t + 5f));

						var rotation = new Quaternion();
						if (t < 0.5f)
						{
							rotation = Quaternion.Lerp(from.Value, midpointRotation, t * 2f);
						}
						else
						{
							rotation = Quaternion.Lerp(midpointRotation, to.Value, (t - 0.5f) * 2f);
						}
						
						return new KeyValuePair<Vector3, Quaternion>(new Vector3(from.Key.x, reboundHeight, oddZInterpolate), rotation);
					},
					() => { this.cameraDriftyTrack.enabled = true; }));
		}

		/// <summary>
		/// Pitch test handed to PropelForward. The run is the larger of |z| and |x|, not the
		/// horizontal length; forward (0, 0.1, 0.995) gives about 5.7 degrees and fails the default
		/// limit of 5. Pointing straight up or down has no run, so the sign of y decides.
		/// </summary>
		private bool IsWithinPermittedUpwardAngle()
		{
			float opposite = transform.forward.y;
			float adjacent = Mathf.Max(Mathf.Abs(transform.forward.z), Mathf.Abs(transform.forward.x));
			if (adjacent == 0)
			{
				return transform.forward.y < 0f;
			}

			float angle = Mathf.Atan2(opposite, adjacent);
			var angleDegrees = angle * Mathf.Rad2Deg;
			return angleDegrees < maxPermittedUpwardAngleDegrees;
		}

		protected override void EnableInput()
		{
			if (this.isGameOver)
			{
				return;
			}

			for (int i = 0; i < this.movementComponents.Count; i++)
			{
				this.movementComponents[i].EnableMovement();
			}

			if (this.penguinAnimatorTrackTurn != null)
			{
				this.penguinAnimatorTrackTurn.Enable();
			}
		}

		public override void DisableInput()
		{
			for (int i = 0; i < this.movementComponents.Count; i++)
			{
				this.movementComponents[i].DisableMovement();
			}

			if (this.penguinAnimatorTrackTurn != null)
			{
				this.penguinAnimatorTrackTurn.Disable();
			}
		}

		public void OnGameAboutToStart()
		{
			this.penguinAnimator.SetTrigger("GoTrigger");
		}

		public override void OnGameStart()
		{
			this.EnableInput();
		}

		public override void OnGameEnd()
		{
			this.DisableInput();
			this.isGameOver = true;
			if (!this.hasFinished)
			{
				this.OnForcedFinish(this.reportEndingAnimationFinish);
			}
		}

		public void Update()
		{
			this.OnUpdate(time.Time.deltaTime);
		}
		
		protected virtual void OnUpdate(float dt)
		{
			if (!this.hasBeenInitialized)
			{
				return;
			}

			RaycastHit hit;
			// Casts along the rigidbody's local down so ground contact follows the sled's tilt; a
			// hit counts only on a GroundTag collider.
			var isOnGround = Physics.Raycast(this.myRigidbody.transform.position, -this.myRigidbody.transform.up, out hit, this.GetGroundCastDistance)
				&& (hit.collider.GetComponent<GroundTag>() != null);

			if (isOnGround)
			{
				this.timeOffOfGround = 0f;
			}
			else
			{
				this.timeOffOfGround += dt;
			}

			if (this.penguinAnimator != null)
			{
				// Speed reads 0 while the rigidbody is kinematic; flailing starts after more than
				// 0.5 seconds off the ground.
				this.penguinAnimator.SetFloat("Speed", this.myRigidbody.isKinematic ? 0f : this.propelForward.NormalizedValue);
				this.penguinAnimator.SetBool("IsFlailing", this.timeOffOfGround > timeOffOfGroundToFlail_c);
			}

			this.FudgePlayerMovement();
		}

		public void OnHitKillPlane()
		{
			this.DisableInput();
			this.sfxCharacterVoice.SetParameter("Voice Index", (float)PlayerVoiceIndex.HurtMajor);
			this.sfxCharacterVoice.Play(0f);
			cameraDriftyTrack.OnPlayerHitKillPlane();
		}

		public void OnRespawn(BobsledRunCheckpoint respawnedAt)
		{
			// GetComponentsInChildren includes this object, so every particle system except the
			// one BobsledRunPlayerParticles owns is destroyed.
			var particleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
			var playerParticles = this.gameObject.GetComponentOrThrow<BobsledRunPlayerParticles>();
			foreach (var particleSystem in particleSystems)
			{
				if (!playerParticles.DoesEqual(particleSystem))
				{
					UnityEngine.Object.Destroy(particleSystem.gameObject);
				}
			}

			this.penguinAnimator.SetBool("IsFlailing", false);
			this.timeOffOfGround = 0f;
			if (!isGameOver)
			{
				this.EnableInput();
			}

			// Other movement resumes, but propulsion waits for the first collision after
			// OnRespawnComplete.
			this.propelForward.DisableMovement();
		}

		public void OnRespawnComplete()
		{
			this.hasJustRespawnedAndNotYetHitGround = true;
		}

		/// <summary>
		/// Any collision counts, not only ground: it restarts propulsion at full normalized speed
		/// and, through a zero-delay DoIn, lets the drift camera capture positions again.
		/// </summary>
		public void OnCollisionEnter(Collision collider)
		{
			if (this.hasJustRespawnedAndNotYetHitGround && !this.isGameOver)
			{
				this.propelForward.EnableMovement();
				this.propelForward.ForceNormalizedSpeed(1f);

				this.StartCoroutine(Coroutines.DoIn(0f, () =>
				{
					this.cameraDriftyTrack.ShouldNotCaptureNewPositions = false;
				}));
				this.hasJustRespawnedAndNotYetHitGround = false;
			}
		}

		public void OnHitFinishLine(int rank, Callbacks.VInt onAnimationEnd)
		{
			// A repeat call only reports the player index straight away.
			if (this.hasFinished)
			{
				// This is a bit unlikely
				onAnimationEnd(this.playerIndex);
				return;
			}
			
			this.DisableInput();
			// Drag is divided by 12 for first place, 6 for second, 3 for third and 1 otherwise, so
			// higher places coast longer before HitTheBrakes sees a stop.
			this.myRigidbody.drag /= rank == 1 ? 12 : rank == 2 ? 6 : rank == 3 ? 3 : 1;
			this.penguinAnimator.SetTrigger("Finished");
			this.cameraDriftyTrack.enabled = false;

			// Braking, the camera move to cameraPositionAfterFinishLine with reparenting at its
			// end, and a 1 second FOV narrowing to 30 all run in parallel.
			this.StartCoroutine(this.HitTheBrakes(onAnimationEnd));
			this.StartCoroutine(Coroutines.LerpPosRot(this.myCamera.transform, this.cameraPositionAfterFinishLine, 1f, null, null, () =>
			{
				this.myCamera.transform.SetParent(this.cameraPositionAfterFinishLine, true);
			}));
			this.StartCoroutine(Coroutines.LerpArbitrary<float>(
				(f) => { this.myCamera.fieldOfView = f; },
				this.myCamera.fieldOfView,
				30f,
				true,
				1f,
				CoroutineLerps.Linear,
				null));
			
			this.hasFinished = true;
		}

		public void OnForcedFinish(Callbacks.VInt onAnimationEnd)
		{
			if (this.hasFinished)
			{
				return;
			}

			this.DisableInput();
			// Unlike OnHitFinishLine, a forced finish raises collider friction to 0.4 instead of
			// cutting drag by rank.
			this.GetComponentInChildren<MeshCollider>().material.dynamicFriction = 0.4f;
			this.penguinAnimator.SetTrigger("Finished");
			this.cameraDriftyTrack.enabled = false;

			this.StartCoroutine(this.HitTheBrakes(onAnimationEnd));
			this.StartCoroutine(Coroutines.LerpPosRot(this.myCamera.transform, this.cameraPositionAfterFinishLine, 1f, null, null, () =>
			{
				this.myCamera.transform.SetParent(this.cameraPositionAfterFinishLine, true);
			}));
			this.StartCoroutine(Coroutines.LerpArbitrary<float>(
				(f) => { this.myCamera.fieldOfView = f; },
				this.myCamera.fieldOfView,
				30f,
				true,
				1f,
				CoroutineLerps.Linear,
				null));
			
			this.hasFinished = true;
		}

		protected IEnumerator HitTheBrakes(Callbacks.VInt onAnimationEnd)
		{
			// Polls each frame until speed is about zero. If the player has been off the ground
			// for over 1.5 seconds, it instead waits 2 seconds, reports and ends without the
			// stopped and idle triggers.
			while (!Mathf.Approximately(this.myRigidbody.velocity.magnitude, 0f))
			{
				// This can happen if a player finishes before they land
				// on the ground (i.e., they're caught but not dead)
				if (timeOffOfGround > 1.5f)
				{
					yield return new WaitForSeconds(2f);

					if (onAnimationEnd != null)
					{
						onAnimationEnd(this.playerIndex);
					}

					yield break;
				}
				yield return null;
			}

			this.penguinAnimator.SetTrigger("Finished_Stopped");
			yield return this.AfterBrakesHit();
			this.penguinAnimator.SetTrigger("Finished_Idle");

			if (onAnimationEnd != null)
			{
				onAnimationEnd(this.playerIndex);
			}
		}

		protected virtual IEnumerator AfterBrakesHit()
		{
			var t = this.penguinAnimator.transform.parent;
			// Flips the penguin's parent 180 degrees about its forward axis over 2 seconds;
			// HitTheBrakes waits for this before the idle trigger.
			yield return this.StartCoroutine(Coroutines.LerpRotation(t, t.rotation * Quaternion.AngleAxis(180f, Vector3.forward), true, 2f, false, CoroutineLerps.SmoothStep, null));
		}

		public override void OnGameWin(bool shouldVoiceBeDelayed)
		{
			// While airborne, neither the base handling nor the trigger runs; OnGameLose does the
			// same.
			if (!this.IsOnGround)
			{
				return;
			}
			base.OnGameWin(shouldVoiceBeDelayed);
			this.penguinAnimator.SetTrigger("IsVictorious");
		}

		public override void OnGameLose()
		{
			if (!this.IsOnGround)
			{
				return;
			}
			base.OnGameLose();
			this.penguinAnimator.SetTrigger("IsDefeated");
		}
	}
}
