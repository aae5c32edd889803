using System.Collections.Generic;
using core;
using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// A player's hand: while its movement is enabled, A picks up the pickupable it is over, and A
	/// again puts the held one down where that one allows it. Its observers are told "OnPickUp",
	/// "OnPutDown", and, while the hand is empty, "OnOverPickuppable" and "OnNotOverPickuppable".
	/// </summary>
	public class Pickupper : MovementComponentBase, IObservable
	{
		private List<PickupableBounds> pickupablesUnder = new List<PickupableBounds>();
		private List<IObserver> observers = new List<IObserver>();

		public PickupableBounds HeldPickup { get; private set; }

		public void Update()
		{
			if (!isMovementEnabled || playerProfile.inputSource == null || !playerProfile.inputSource.IsAButtonHit())
			{
				return;
			}

			// A pickupable destroyed while under the hand never reports leaving.
			pickupablesUnder.RemoveAll(p => p == null);
			if (HeldPickup == null && pickupablesUnder.Count > 0)
			{
				HeldPickup = pickupablesUnder[pickupablesUnder.Count - 1];
				HeldPickup.OnPickup(this);
				Alert("OnPickUp");
			}
			else if (HeldPickup != null && HeldPickup.CanPutDown())
			{
				PickupableBounds putDown = HeldPickup;
				HeldPickup = null;
				putDown.OnPutDown(this);
				Alert("OnPutDown");
			}
		}

		public void OnOverPickupable(PickupableBounds pickupable)
		{
			if (!pickupablesUnder.Contains(pickupable))
			{
				pickupablesUnder.Add(pickupable);
				if (HeldPickup == null && pickupablesUnder.Count == 1)
				{
					Alert("OnOverPickuppable");
				}
			}
		}

		public void OnNotOverPickupable(PickupableBounds pickupable)
		{
			if (pickupablesUnder.Remove(pickupable) && HeldPickup == null && pickupablesUnder.Count == 0)
			{
				Alert("OnNotOverPickuppable");
			}
		}

		public void AddObserver(IObserver observer)
		{
			if (!observers.Contains(observer))
			{
				observers.Add(observer);
			}
		}

		public void RemoveObserver(IObserver observer)
		{
			observers.Remove(observer);
		}

		private void Alert(string message)
		{
			foreach (IObserver observer in observers.ToArray())
			{
				observer.Alert(this, message);
			}
		}
	}
}
