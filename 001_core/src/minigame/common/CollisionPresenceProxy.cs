using shared;

namespace minigame.common
{
	/// <summary>
	/// A collision proxy added at run time beside the triggers it reports, such as an AI's detection box: its handlers
	/// hear what comes into them and what leaves, with no args.
	/// </summary>
	public class CollisionPresenceProxy : CollisionProxy
	{
	}
}
