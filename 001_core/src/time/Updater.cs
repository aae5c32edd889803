using System.Collections.Generic;
using UnityEngine;

namespace time
{
	/// <summary>
	/// Calls the handlers registered with it once a frame, so plain classes can update without being
	/// MonoBehaviours. Plain and slow handlers get the game's time and stop while the game is paused;
	/// no-pause handlers get the frame's time and keep running. Handlers are removed by delegate
	/// equality, so a new delegate of the same method unregisters the old one.
	/// </summary>
	public class Updater : MonoBehaviour
	{
		public delegate void UpdateHandler(float dt);

		[SerializeField]
		[Tooltip("Seconds between slow updates; each gets the game time gathered since the last one.")]
		private float slowUpdatePeriod = 0.5f;

		private List<UpdateHandler> handlers = new List<UpdateHandler>();
		private List<UpdateHandler> slowHandlers = new List<UpdateHandler>();
		private List<UpdateHandler> noPauseHandlers = new List<UpdateHandler>();
		private float timeSinceSlowUpdate;

		public virtual void RegisterForUpdate(UpdateHandler handler)
		{
			handlers.Add(handler);
		}

		public virtual void UnregisterForUpdate(UpdateHandler handler)
		{
			handlers.Remove(handler);
		}

		public virtual void RegisterForUpdateSlow(UpdateHandler handler)
		{
			slowHandlers.Add(handler);
		}

		public virtual void UnregisterForUpdateSlow(UpdateHandler handler)
		{
			slowHandlers.Remove(handler);
		}

		public virtual void RegisterForUpdateNoPause(UpdateHandler handler)
		{
			noPauseHandlers.Add(handler);
		}

		public virtual void UnregisterForUpdateNoPause(UpdateHandler handler)
		{
			noPauseHandlers.Remove(handler);
		}

		private void Update()
		{
			Call(noPauseHandlers, Time.deltaTimeNoPause);
			if (Time.IsPaused())
			{
				return;
			}

			Call(handlers, Time.deltaTime);
			timeSinceSlowUpdate += Time.deltaTime;
			if (timeSinceSlowUpdate >= slowUpdatePeriod)
			{
				Call(slowHandlers, timeSinceSlowUpdate);
				timeSinceSlowUpdate = 0f;
			}
		}

		private static void Call(List<UpdateHandler> list, float dt)
		{
			// A handler may register or unregister handlers while it runs: the ones added start next
			// frame, and the ones removed are not called again.
			foreach (UpdateHandler handler in list.ToArray())
			{
				if (list.Contains(handler))
				{
					handler(dt);
				}
			}
		}
	}
}
