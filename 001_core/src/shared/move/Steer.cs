using core.command;
using player;
using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// Turns the object and its velocity about its up axis by the player's horizontal input, at
	/// AngleDelta degrees a second for a full push. Input inside the dead zone is scaled by the dead
	/// zone multiplier (0 ignores it).
	/// </summary>
	public class Steer : MovementComponentBase, IHaveAngleDelta
	{
		[SerializeField, Tooltip("Degrees a second at full horizontal input.")]
		private float angleDelta = 60f;
		public float deadZoneNormalized = 0f;
		public float deadZoneMultiplier = 0f;
		private ExecuteWithArgsPausable<float> onHorizontalInput;
		private float horizontalInput;

		public float AngleDelta { get { return this.angleDelta; } set { this.angleDelta = value; } }

		public override void Initialize(PlayerProfile playerProfile)
		{
			base.Initialize(playerProfile);
			this.onHorizontalInput = new ExecuteWithArgsPausable<float>(1, input => { this.horizontalInput = input[0]; });
		}

		public override void EnableMovement()
		{
			base.EnableMovement();
			this.playerProfile.OnHorizontalInput.Add(this.onHorizontalInput);
		}

		public override void DisableMovement()
		{
			base.DisableMovement();
			this.playerProfile.OnHorizontalInput.Remove(this.onHorizontalInput);
			this.horizontalInput = 0f;
		}

		public void Update()
		{
			if (!this.isMovementEnabled)
			{
				return;
			}

			var input = this.horizontalInput;
			if (Mathf.Abs(input) < this.deadZoneNormalized)
			{
				input *= this.deadZoneMultiplier;
			}

			var turn = Quaternion.AngleAxis(input * this.angleDelta * time.Time.deltaTime, this.transform.up);
			this.transform.rotation = turn * this.transform.rotation;
			var body = this.GetComponent<Rigidbody>();
			if (body != null)
			{
				body.velocity = turn * body.velocity;
			}
		}
	}
}
