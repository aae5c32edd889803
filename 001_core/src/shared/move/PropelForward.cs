using core;
using player;
using shared.objectWith;
using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// Pushes the rigidbody along its forward direction up to its maximum speed, while the given
	/// condition allows. The normalized value is the forward speed over the base maximum speed.
	/// </summary>
	public class PropelForward : MovementComponentBase, INormalizedFloat
	{
		[SerializeField, Tooltip("Forward speed reached with a maximum speed multiplier of 1.")]
		private float maxSpeed = 30f;
		[SerializeField, Tooltip("Speed gained per second while propelling.")]
		private float acceleration = 15f;
		private float maxSpeedMultiplier = 1f;
		private Callbacks.Bool canPropel;
		private Rigidbody myRigidbody;

		public float NormalizedValue
		{
			get { return Vector3.Dot(this.Body.velocity, this.transform.forward) / this.maxSpeed; }
		}

		private Rigidbody Body
		{
			get { return this.myRigidbody != null ? this.myRigidbody : (this.myRigidbody = this.GetComponent<Rigidbody>()); }
		}

		public void Initialize(PlayerProfile playerProfile, Callbacks.Bool canPropel)
		{
			this.Initialize(playerProfile);
			this.canPropel = canPropel;
		}

		/// <summary>
		/// The multiplier of the base maximum speed, such as 1.1 for a racer far behind.
		/// </summary>
		public void SetMaxSpeed(float maxSpeedMultiplier)
		{
			this.maxSpeedMultiplier = maxSpeedMultiplier;
		}

		/// <summary>
		/// Sets the forward speed at once, keeping the sideways and vertical speed.
		/// </summary>
		public void ForceNormalizedSpeed(float normalizedSpeed)
		{
			var forward = this.transform.forward;
			this.Body.velocity += forward * (normalizedSpeed * this.maxSpeed - Vector3.Dot(this.Body.velocity, forward));
		}

		public void Update()
		{
			if (!this.isMovementEnabled || (this.canPropel != null && !this.canPropel()))
			{
				return;
			}

			var forward = this.transform.forward;
			var speed = Vector3.Dot(this.Body.velocity, forward);
			var topSpeed = this.maxSpeed * this.maxSpeedMultiplier;
			if (speed < topSpeed)
			{
				this.Body.velocity += forward * (Mathf.Min(speed + this.acceleration * time.Time.deltaTime, topSpeed) - speed);
			}
		}
	}
}
