using System.Collections.Generic;
using core;
using UnityEngine;

namespace minigame
{
	/// <summary>
	/// Passes the animation events of its animator on to its observers as alerts (such as
	/// "Play audio &lt;tag&gt;" or "Intro ended"), while it is enabled.
	/// </summary>
	public class AnimatorAlerter : MonoBehaviour, IObservable
	{
		private List<IObserver> observers = new List<IObserver>();

		public void AddObserver(IObserver observer)
		{
			this.observers.Add(observer);
		}

		public void RemoveObserver(IObserver observer)
		{
			this.observers.Remove(observer);
		}

		/// <summary>
		/// Called by the animation's events with the event's string.
		/// </summary>
		public void Alert(string additionalInfo)
		{
			if (!this.enabled)
			{
				return;
			}

			foreach (var observer in this.observers.ToArray())
			{
				observer.Alert(this, additionalInfo);
			}
		}
	}
}
