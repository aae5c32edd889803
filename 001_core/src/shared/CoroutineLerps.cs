using UnityEngine;

namespace shared
{
	/// <summary>
	/// Easings for the Coroutines lerps: each takes the two ends and how far along (0 to 1) and gives the value there.
	/// </summary>
	public static class CoroutineLerps
	{
		public static float Linear(float from, float to, float t)
		{
			return from + (to - from) * t;
		}

		/// <summary>
		/// Starts and ends slowly: t is eased with 3t² - 2t³ after clamping to 0 to 1.
		/// </summary>
		public static float SmoothStep(float from, float to, float t)
		{
			t = Mathf.Clamp01(t);
			return Linear(from, to, t * t * (3f - 2f * t));
		}
	}
}
