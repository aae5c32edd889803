namespace minigame.Dreams
{
	using core;
	using input;
	using minigame.common;
	using player;
	using shared;
	using System;
	using System.Collections.Generic;
	using time;
	using UnityEngine;

	/// <summary>
	/// AI that controls the explorer in the Dreaming phase of Dreams
	/// </summary>
	public class DreamsAI_Dreaming : IHorizontal, IVertical, IUndisposable, IHaveCollisionProxy
	{
		/// <summary>
		/// Seconds between steering decisions; responsivenessCurr counts down to the next one and
		/// is negative when none is pending.
		/// </summary>
		private float responsivenessTime;
		private float responsivenessCurr = -1.0f;
		private float deviation;
		private float deviationDirectionFactor;
		private UnityEngine.Vector3 deviationVector;
		private List<DreamsNightmare> detectedObjects = new List<DreamsNightmare>();
		private float lifetime;
		private UnityEngine.Vector3 currentInputDirection;
		private bool hasBeenDisposed;
		private Transform transform;
		private Vector3 arenaPosition;

		/// <summary>
		/// Construct an AI for use while Dreaming
		/// </summary>
		/// <param name="myPlayer">
		/// The player being controlled. Its type determines how much the AI is able to do 
		/// effectively, with AI_Hard being able to handle more difficult scenarios than 
		/// AI_Easy.
		/// </param>
		/// <param name="proxyObject">The object to which to attach the collision detection</param>
		/// <param name="dreamsArenaPosition">The position of the dreams arena</param>
		public DreamsAI_Dreaming(PlayerProfile myPlayer, GameObject proxyObject, Vector3 dreamsArenaPosition)
		{
			var playerType = myPlayer.inputSourceType;
			// * 1. How responsive the CPU will be by determining how often it makes
			// decisions based on nearby objects.  An Ultron Boss fight will need this timing
			// to be quick, like in the .1 range (Hard).  An easy opponent can probably get away
			// with longer delays, like 0.5sec (Easy)
			// * 2. How much deviation the CPU has from using the vector it calculates when
			// it frees itself from its current course. 
			this.responsivenessTime = playerType == PlayerProfile.PlayerType.AI_Hard ? 0f : 
				playerType == PlayerProfile.PlayerType.AI_Medium ? 0.25f : 0.5f;
			// Wobble length added to every input: 0.1 Hard, 0.25 Medium, 0.5 Easy.
			this.deviation = playerType == PlayerProfile.PlayerType.AI_Hard ? 0.1f :
				playerType == PlayerProfile.PlayerType.AI_Medium ? 0.25f : 0.5f;
			// Wobble turn rate in degrees per second; the sign sets the spin direction.
			this.deviationDirectionFactor = core.Random.Range(-150f, 150f);

			// Detection radius is 7.5 to 9.5 for Hard, 5 to 7 for Medium, and 4 to 6 for Easy.
			var collisionRadius = core.Random.Range(playerType == PlayerProfile.PlayerType.AI_Hard ? 7.5f : playerType == PlayerProfile.PlayerType.AI_Medium ? 5 : 4,
				playerType == PlayerProfile.PlayerType.AI_Hard ? 9.5f : playerType == PlayerProfile.PlayerType.AI_Medium ? 7 : 6);

			this.transform = proxyObject.transform;

			// The target point lies up to 3 units off the arena in x and z, so each AI aims
			// somewhere different.
			this.arenaPosition = dreamsArenaPosition + core.Random.RangeVector(new Vector3(-3, 0, -3), new Vector3(3, 0, 3));

			var myProxy = proxyObject.AddComponent<CollisionPresenceProxy>();
			proxyObject.transform.localPosition = Vector3.zero;
			var collider = proxyObject.AddComponent<CapsuleCollider>();

			// this has to be a trigger because the CPU needs to be able to move through it freely
			collider.isTrigger = true;
			collider.radius = collisionRadius;

			myProxy.RegisterHandler(this);

			Game.Instance.Updater.RegisterForUpdate(this.OnUpdate);
		}

		public void Dispose()
		{
			// The flag keeps at most one update registration, so repeated calls do nothing.
			if (!this.hasBeenDisposed)
			{
				Game.Instance.Updater.UnregisterForUpdate(this.OnUpdate);
				this.hasBeenDisposed = true;
			}
		}

		public void Undispose()
		{
			if (this.hasBeenDisposed)
			{
				Game.Instance.Updater.RegisterForUpdate(this.OnUpdate);
				this.hasBeenDisposed = false;
			}
		}

		~DreamsAI_Dreaming()
		{
			this.Dispose();
		}

		/// <summary>
		/// Remember each nightmare that enters the detection area
		/// </summary>
		/// <param name="other">Other.</param>
		/// <param name="args">Arguments.</param>
		public void HandleCollisionEnter(GameObject other, string args)
		{
			var orb = other.GetComponent<DreamsNightmare>();

			if (orb != null && !this.detectedObjects.Contains(orb))
			{
				this.detectedObjects.Add(orb);
			}
		}

		public void HandleCollisionExit(GameObject other, string args)
		{
			// A destroyed object gives null, which is never added, so Remove finds nothing: the
			// next decision drops destroyed nightmares instead.
			var orb = other == null ? null : other.GetComponent<DreamsNightmare>();
			this.detectedObjects.Remove(orb);
		}

		/// <summary>
		/// Used to move the CPU in order to avoid enemies (Nightmare) and stay
		/// near the arena.
		/// </summary>
		/// <param name="dt">Dt.</param>
		private void OnUpdate(float dt)
		{
			this.lifetime += dt;
			// Recomputed every frame, between decisions too. A factor of 90 turns it a quarter
			// circle per second.
			this.deviationVector = (Quaternion.AngleAxis(this.lifetime * this.deviationDirectionFactor, Vector3.up) * Vector3.right).normalized * this.deviation;

			// A responsivenessTime of 0 (Hard) reloads to 0 each frame, so Hard decides every
			// frame.
			if (this.responsivenessCurr < 0f)
			{
				this.responsivenessCurr = this.responsivenessTime;
			}

			// after setting responsivenessCurr to the value from the responsivenessTime the
			// first time through, we will decrement responsivenessCurr by some amount.  This
			// way we'll have a slight delay following our first input, and thereafter have
			// input every responsivenessTime
			if (this.responsivenessCurr >= 0 && this.responsivenessCurr - dt < 0)
			{
				var vector = Vector3.zero;

				// 1. Calculate which direction to go (obviously)

				// The direction to go is the inverse sum of each of the positions
				// of the nearby evil orbs.
				this.detectedObjects.RemoveAll(orb => orb == null);
				for (var i = 0; i < this.detectedObjects.Count; i++)
				{
					var newVector = this.transform.position - this.detectedObjects[i].transform.position;
					newVector = newVector.MultiplyBy(1, 0, 1);
					
					// 2. To do this sum we take the distance using the formula 1/(d^1.2) times the
					// direction from the positions only (so y values multiplied by zero)
					var distance = 1 / (Mathf.Pow(newVector.magnitude, 1.2f)) * newVector.normalized;

					vector += distance;
				}

				// pull the 'im-a-huge-danger-go-to-the-arena zone' in a bit
				var vectorToArena = this.arenaPosition - this.transform.position;
				// Past 7 units the pull rises linearly to 1 at 13 units, so 10 units gives 0.5.
				// This distance includes y.
				if (vectorToArena.magnitude > 7f)
				{
					vector += (vectorToArena.magnitude - 7f) / (13 - 7f) * vectorToArena.normalized;
				}

				// Wall push and wobble are added after this clamp, so the final input can exceed
				// length 1.
				vector = Vector3.ClampMagnitude(vector, 1f);

				// make us not try to move into wall segments
				RaycastHit hit;
				var wasHit = Physics.Raycast(this.transform.position, vector, out hit, 1);
				var wallTag = wasHit ? hit.collider.GetComponent<WallTag>() : null;
				if (wallTag != null)
				{
					// Only the larger of the normal's x or z is added, pushing off the wall along
					// one axis.
					if (Math.Abs(hit.normal.x) > Math.Abs(hit.normal.z))
					{
						vector = vector.AddTo(hit.normal.x, 0, 0);
					}
					else
					{
						vector = vector.AddTo(0, 0, hit.normal.z);
					}
				}

				this.currentInputDirection = vector;
			}

			this.responsivenessCurr -= dt;
		}

		/// <summary>
		/// Return the horizontal input
		/// </summary>
		/// <returns>The horizontal input.</returns>
		public float GetHorizontalInput()
		{
			return this.currentInputDirection.x + this.deviationVector.x;
		}

		/// <summary>
		/// Return the vertical input
		/// </summary>
		/// <returns>The vertical input.</returns>
		public float GetVerticalInput()
		{
			return this.currentInputDirection.z + this.deviationVector.z;
		}
	}
}
