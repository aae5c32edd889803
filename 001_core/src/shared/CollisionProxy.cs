using System.Collections.Generic;
using UnityEngine;

namespace shared
{
	/// <summary>
	/// Passes the collisions and trigger contacts of its object on to the handlers registered with it, together with
	/// this proxy's args, so that a handler listening to several proxies can tell them apart (for example by a slot
	/// index).
	/// </summary>
	public class CollisionProxy : CollisionBehaviour
	{
		[SerializeField]
		[Tooltip("Handed to the handlers with every contact.")]
		private string args;

		[SerializeField]
		[Tooltip("Handlers in the scene (each an IHaveCollisionProxy), registered when this wakes.")]
		private List<MonoBehaviour> sceneHandlers = new List<MonoBehaviour>();

		private List<IHaveCollisionProxy> handlers = new List<IHaveCollisionProxy>();

		private void Awake()
		{
			foreach (MonoBehaviour handler in sceneHandlers)
			{
				RegisterHandler((IHaveCollisionProxy)handler);
			}
		}

		public void RegisterHandler(IHaveCollisionProxy handler)
		{
			handlers.Add(handler);
		}

		protected override void HandleCollisionEnter(GameObject other)
		{
			foreach (IHaveCollisionProxy handler in handlers.ToArray())
			{
				handler.HandleCollisionEnter(other, args);
			}
		}

		protected override void HandleCollisionExit(GameObject other)
		{
			foreach (IHaveCollisionProxy handler in handlers.ToArray())
			{
				handler.HandleCollisionExit(other, args);
			}
		}
	}
}
