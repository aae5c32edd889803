/*
 * Turns one Rewired player's button and axis actions into IInputSource calls, each read live when
 * called, with one flag that gates all of them.
 */
namespace input
{
	/// <summary>
	/// A human's input: the actions of a Rewired player, read by the ids in RewiredConsts. Disposed, it
	/// reports nothing until it is undisposed.
	/// </summary>
	public class InputSourceHuman : IInputSource
	{
		private Rewired.Player player;
		/// <summary>
		/// Only Dispose and Undispose change this flag, so a source can be silenced and restored
		/// any number of times without touching the Rewired player.
		/// </summary>
		private bool isDisposed;

		public InputSourceHuman(Rewired.Player player)
		{
			this.player = player;
		}

		public bool IsAButtonHit()
		{
			// The && skips the Rewired call while disposed, and GetButtonDown is true only on the
			// frame the press begins.
			return !isDisposed && player.GetButtonDown(RewiredConsts.Action.A_Button);
		}

		public bool IsAButtonReleased()
		{
			return !isDisposed && player.GetButtonUp(RewiredConsts.Action.A_Button);
		}

		public bool IsBButtonHit()
		{
			return !isDisposed && player.GetButtonDown(RewiredConsts.Action.B_Button);
		}

		public bool IsBButtonReleased()
		{
			return !isDisposed && player.GetButtonUp(RewiredConsts.Action.B_Button);
		}

		public bool IsPauseButtonHit()
		{
			return !isDisposed && player.GetButtonDown(RewiredConsts.Action.Pause_Button);
		}

		public bool IsPauseButtonReleased()
		{
			return !isDisposed && player.GetButtonUp(RewiredConsts.Action.Pause_Button);
		}

		public float GetHorizontalInput()
		{
			// While disposed the axis reads 0, its value at rest.
			return isDisposed ? 0f : player.GetAxis(RewiredConsts.Action.Horizontal);
		}

		public float GetVerticalInput()
		{
			return isDisposed ? 0f : player.GetAxis(RewiredConsts.Action.Vertical);
		}

		public void Dispose()
		{
			isDisposed = true;
		}

		public void Undispose()
		{
			isDisposed = false;
		}
	}
}
