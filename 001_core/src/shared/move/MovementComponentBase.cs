using player;
using shared.initialize;
using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// One way a player's object moves. It is set up for its player, and it moves only between
	/// EnableMovement and DisableMovement.
	/// </summary>
	public abstract class MovementComponentBase : MonoBehaviour, IInitializeWithPlayerProfile
	{
		protected PlayerProfile playerProfile;
		protected bool isMovementEnabled;

		public virtual void Initialize(PlayerProfile playerProfile)
		{
			this.playerProfile = playerProfile;
		}

		public virtual void EnableMovement()
		{
			this.isMovementEnabled = true;
		}

		public virtual void DisableMovement()
		{
			this.isMovementEnabled = false;
		}
	}
}
