using shared.move;

namespace minigame.QueasyBake
{
	/// <summary>
	/// A player's baker: its Movement2D moves it over the cake while its input is enabled, from the
	/// game's start to its end.
	/// </summary>
	public class QueasyBakePlayer : MinigamePlayer
	{
		protected override void EnableInput()
		{
			Movement2D movement = this.GetComponentInChildren<Movement2D>();
			movement.Initialize(this.playerProfile);
			movement.EnableMovement();
		}

		public override void DisableInput()
		{
			this.GetComponentInChildren<Movement2D>().DisableMovement();
		}
	}
}
