using UnityEngine;

namespace minigame.common
{
	/// <summary>
	/// Marks a wall of a minigame's arena, which its AIs steer away from.
	/// </summary>
	public class WallTag : MonoBehaviour
	{
	}
}
