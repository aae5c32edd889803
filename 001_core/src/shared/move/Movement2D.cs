using shared.objectWith;
using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// Moves the object in a plane by the player's stick: horizontal input along horizontalAxis and
	/// vertical input along verticalAxis. The velocity in that plane turns toward the stick's
	/// direction times Value, the move speed, reaching it from rest in TimeToMaxSpeed seconds. With
	/// no rigidbody the transform is moved directly.
	/// </summary>
	public class Movement2D : MovementComponentBase, IFloat
	{
		[SerializeField, Tooltip("Top speed at full stick.")]
		private float moveSpeed = 5f;
		[SerializeField, Tooltip("Seconds from rest to top speed; 0 or less reaches it at once.")]
		private float timeToMaxSpeed = 0.3f;
		[SerializeField, Tooltip("World direction of the stick's horizontal input.")]
		private Vector3 horizontalAxis = Vector3.right;
		[SerializeField, Tooltip("World direction of the stick's vertical input.")]
		private Vector3 verticalAxis = Vector3.forward;
		private Vector3 velocity;

		public float Value { get { return this.moveSpeed; } set { this.moveSpeed = value; } }

		public float TimeToMaxSpeed { get { return this.timeToMaxSpeed; } set { this.timeToMaxSpeed = value; } }

		public void Update()
		{
			Rigidbody body = this.GetComponent<Rigidbody>();
			Vector3 current = body != null ? body.velocity : this.velocity;
			Vector3 inPlane = this.horizontalAxis * Vector3.Dot(current, this.horizontalAxis) + this.verticalAxis * Vector3.Dot(current, this.verticalAxis);

			Vector3 stick = Vector3.zero;
			if (this.isMovementEnabled && this.playerProfile.inputSource != null)
			{
				stick = Vector3.ClampMagnitude(this.horizontalAxis * this.playerProfile.inputSource.GetHorizontalInput()
					+ this.verticalAxis * this.playerProfile.inputSource.GetVerticalInput(), 1f);
			}

			float maxChange = this.timeToMaxSpeed > 0f ? this.moveSpeed / this.timeToMaxSpeed * time.Time.deltaTime : float.MaxValue;
			Vector3 wanted = inPlane + Vector3.ClampMagnitude(stick * this.moveSpeed - inPlane, maxChange);
			if (body != null)
			{
				body.velocity = current - inPlane + wanted;
			}
			else
			{
				this.velocity = wanted;
				this.transform.position += wanted * time.Time.deltaTime;
			}
		}
	}
}
