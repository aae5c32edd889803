using System.Collections.Generic;
using UnityEngine;

namespace shared
{
	/// <summary>
	/// Passes the collisions and trigger contacts of its object on to the handlers registered with it, together with
	/// this proxy's args, so that a handler listening to several proxies can tell them apart (for example by a slot
	/// index).
	/// </summary>
	public class CollisionProxy : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("Handed to the handlers with every contact.")]
		private string args;

		private List<IHaveCollisionProxy> handlers = new List<IHaveCollisionProxy>();

		public void RegisterHandler(IHaveCollisionProxy handler)
		{
			handlers.Add(handler);
		}

		private void OnCollisionEnter(Collision collision)
		{
			Enter(collision.gameObject);
		}

		private void OnCollisionExit(Collision collision)
		{
			Exit(collision.gameObject);
		}

		private void OnTriggerEnter(Collider other)
		{
			Enter(other.gameObject);
		}

		private void OnTriggerExit(Collider other)
		{
			Exit(other.gameObject);
		}

		private void Enter(GameObject other)
		{
			foreach (IHaveCollisionProxy handler in handlers.ToArray())
			{
				handler.HandleCollisionEnter(other, args);
			}
		}

		private void Exit(GameObject other)
		{
			foreach (IHaveCollisionProxy handler in handlers.ToArray())
			{
				handler.HandleCollisionExit(other, args);
			}
		}
	}
}
