using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// Something a Pickupper can hold. The CollisionProxies under it report the Pickuppers that come
	/// over it and leave it; while held it moves as the Pickupper moves.
	/// </summary>
	public abstract class PickupableBounds : MonoBehaviour, IHaveCollisionProxy
	{
		private Pickupper holder;
		private Vector3 lastHolderPosition;

		protected virtual void Awake()
		{
			foreach (CollisionProxy proxy in GetComponentsInChildren<CollisionProxy>())
			{
				proxy.RegisterHandler(this);
			}
		}

		private void LateUpdate()
		{
			if (holder != null)
			{
				transform.position += holder.transform.position - lastHolderPosition;
				lastHolderPosition = holder.transform.position;
			}
		}

		public virtual void OnPickup(Pickupper pickupper)
		{
			holder = pickupper;
			lastHolderPosition = pickupper.transform.position;
		}

		public virtual void OnPutDown(Pickupper pickupper)
		{
			holder = null;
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
