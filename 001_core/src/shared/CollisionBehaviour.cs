using UnityEngine;

namespace shared
{
	/// <summary>
	/// Turns its object's collisions and trigger contacts into one call per object that comes and goes.
	/// </summary>
	public abstract class CollisionBehaviour : MonoBehaviour
	{
		protected abstract void HandleCollisionEnter(GameObject other);

		protected abstract void HandleCollisionExit(GameObject other);

		private void OnCollisionEnter(Collision collision)
		{
			HandleCollisionEnter(collision.gameObject);
		}

		private void OnCollisionExit(Collision collision)
		{
			HandleCollisionExit(collision.gameObject);
		}

		private void OnTriggerEnter(Collider other)
		{
			HandleCollisionEnter(other.gameObject);
		}

		private void OnTriggerExit(Collider other)
		{
			HandleCollisionExit(other.gameObject);
		}
	}
}
