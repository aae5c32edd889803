using player;

namespace input
{
	/// <summary>
	/// Stands between a player and the input source meant for it (the desired source) and passes that
	/// source's input on. A subclass puts its own input in between by overriding what it replaces, or
	/// adds presses of A through isAButtonHit. Disposing the interposer disposes the desired source too.
	/// Like StateMachine it is told the player and the AI types it is made for, and needs none of them itself.
	/// </summary>
	public abstract class InputInterposerBase : IInputSource
	{
		protected IInputSource desiredInput;

		/// <summary>
		/// A pressed by the interposer, on top of the desired source's presses.
		/// </summary>
		protected bool isAButtonHit;

		public InputInterposerBase(IInputSource desiredInput, PlayerProfile targetPlayer, PlayerProfile.PlayerType interposerType, PlayerProfile.PlayerType desiredType)
		{
			this.desiredInput = desiredInput;
		}

		public virtual void Dispose()
		{
			desiredInput.Dispose();
		}

		public virtual void Undispose()
		{
			desiredInput.Undispose();
		}

		public virtual bool IsAButtonHit()
		{
			return isAButtonHit || desiredInput.IsAButtonHit();
		}

		public virtual bool IsAButtonReleased()
		{
			return desiredInput.IsAButtonReleased();
		}

		public virtual bool IsBButtonHit()
		{
			return desiredInput.IsBButtonHit();
		}

		public virtual bool IsBButtonReleased()
		{
			return desiredInput.IsBButtonReleased();
		}

		public virtual bool IsPauseButtonHit()
		{
			return desiredInput.IsPauseButtonHit();
		}

		public virtual bool IsPauseButtonReleased()
		{
			return desiredInput.IsPauseButtonReleased();
		}

		public virtual float GetHorizontalInput()
		{
			return desiredInput.GetHorizontalInput();
		}

		public virtual float GetVerticalInput()
		{
			return desiredInput.GetVerticalInput();
		}
	}
}
