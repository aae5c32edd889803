using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// Something a Pickupper can hold. The CollisionProxies under it report the Pickuppers that come
	/// over it and leave it; while held it follows the Pickupper, and it is put down where it was
	/// parented before.
	/// </summary>
	public abstract class PickupableBounds : MonoBehaviour, IHaveCollisionProxy
	{
		private Transform parentBeforePickup;

		protected virtual void Awake()
		{
			foreach (CollisionProxy proxy in GetComponentsInChildren<CollisionProxy>())
			{
				proxy.RegisterHandler(this);
			}
		}

		public virtual void OnPickup(Pickupper pickupper)
		{
			parentBeforePickup = transform.parent;
			transform.SetParent(pickupper.transform, true);
		}

		public virtual void OnPutDown(Pickupper pickupper)
		{
			transform.SetParent(parentBeforePickup, true);
		}

		public virtual bool CanPutDown()
		{
			return true;
		}

		public virtual void HandleCollisionEnter(GameObject other, string args)
		{
			Pickupper pickupper = other.GetComponent<Pickupper>();
			if (pickupper != null)
			{
				pickupper.OnOverPickupable(this);
			}
		}

		public virtual void HandleCollisionExit(GameObject other, string args)
		{
			Pickupper pickupper = other.GetComponent<Pickupper>();
			if (pickupper != null)
			{
				pickupper.OnNotOverPickupable(this);
			}
		}
	}
}
