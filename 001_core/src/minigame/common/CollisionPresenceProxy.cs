using System.Collections.Generic;
using shared;
using UnityEngine;

namespace minigame.common
{
	/// <summary>
	/// Tells the handlers registered with it when another object comes into or leaves its object's triggers and
	/// colliders, such as a detection box added beside it at run time.
	/// </summary>
	public class CollisionPresenceProxy : MonoBehaviour
	{
		private List<IHaveCollisionProxy> handlers = new List<IHaveCollisionProxy>();

		public void RegisterHandler(IHaveCollisionProxy handler)
		{
			handlers.Add(handler);
		}

		private void OnTriggerEnter(Collider other)
		{
			Enter(other.gameObject);
		}

		private void OnTriggerExit(Collider other)
		{
			Exit(other.gameObject);
		}

		private void OnCollisionEnter(Collision collision)
		{
			Enter(collision.gameObject);
		}

		private void OnCollisionExit(Collision collision)
		{
			Exit(collision.gameObject);
		}

		private void Enter(GameObject other)
		{
			foreach (var handler in handlers.ToArray())
			{
				handler.HandleCollisionEnter(other, null);
			}
		}

		private void Exit(GameObject other)
		{
			foreach (var handler in handlers.ToArray())
			{
				handler.HandleCollisionExit(other, null);
			}
		}
	}
}
