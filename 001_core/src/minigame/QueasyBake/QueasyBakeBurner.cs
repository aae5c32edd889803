using UnityEngine;

namespace minigame.QueasyBake
{
	/// <summary>
	/// Bakes the cake below it, such as a candle's flame or a player: every spot of the cake within
	/// radius on x and z takes heatPerSecond (see QueasyBakeCake).
	/// </summary>
	public class QueasyBakeBurner : MonoBehaviour
	{
		public float heatPerSecond = 1f;
		public float radius = 0.5f;
	}
}
