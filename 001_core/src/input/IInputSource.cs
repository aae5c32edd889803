namespace input
{
	/// <summary>
	/// Everything that controls a player: its buttons and axes. A human's controllers and the computer
	/// players' AIs both implement it.
	/// </summary>
	public interface IInputSource : IAHit, IAReleased, IBHit, IBReleased, IPauseHit, IPauseReleased,
		IHorizontal, IVertical, IUndisposable
	{
	}
}
