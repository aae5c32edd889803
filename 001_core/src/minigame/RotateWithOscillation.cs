using UnityEngine;

namespace minigame
{
	/// <summary>
	/// Turns its object about an axis of its own, at a speed that swings between the axis's least and greatest
	/// degrees per second and back over each oscillationPeriod. Equal bounds give a steady spin.
	/// </summary>
	public class RotateWithOscillation : MonoBehaviour
	{
		public class Axis
		{
			public Vector3 axisOfRotation;
			public float minAngleDeltaPerSecond;
			public float maxAngleDeltaPerSecond;
		}

		[SerializeField, Tooltip("Seconds for the speed to go from the least to the greatest and back.")]
		private float oscillationPeriod = 2f;
		private Axis axis;
		private float elapsed;

		public void Initialize(Axis axis)
		{
			this.axis = axis;
			elapsed = 0f;
		}

		private void Update()
		{
			if (axis == null)
			{
				return;
			}

			float dt = time.Time.deltaTime;
			elapsed += dt;
			float swing = (1f - (float)System.Math.Cos(2f * Mathf.PI * elapsed / oscillationPeriod)) / 2f;
			float speed = axis.minAngleDeltaPerSecond + (axis.maxAngleDeltaPerSecond - axis.minAngleDeltaPerSecond) * swing;
			transform.localRotation = transform.localRotation * Quaternion.AngleAxis(speed * dt, axis.axisOfRotation);
		}
	}
}
