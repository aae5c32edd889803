using UnityEngine;

namespace core {
	/// <summary>
	/// The game's one source of random numbers. After SetSeed the same calls give the same numbers.
	/// </summary>
	public static class Random {
		internal static System.Random generator_s = new System.Random();

		public static void SetSeed(int seed) {
			generator_s = new System.Random(seed);
		}

		/// <summary>
		/// min included, max excluded.
		/// </summary>
		public static int Range(int min, int max) {
			return generator_s.Next(min, max);
		}

		public static float Range(float min, float max) {
			return (float)Range((double)min, max);
		}

		public static double Range(double min, double max) {
			return min + generator_s.NextDouble() * (max - min);
		}

		public static bool Bool() {
			return generator_s.Next(2) == 0;
		}

		/// <summary>
		/// 1 or -1.
		/// </summary>
		public static int Sign() {
			return Bool() ? 1 : -1;
		}

		public static Vector3 RangeVector(Vector3 min, Vector3 max) {
			return new Vector3(Range(min.x, max.x), Range(min.y, max.y), Range(min.z, max.z));
		}

		/// <summary>
		/// True with this frame's share of the chance, so that it comes true after expectedDelay seconds of game
		/// time on average.
		/// </summary>
		public static bool RangeTimed(float expectedDelay) {
			return generator_s.NextDouble() * expectedDelay < time.Time.deltaTime;
		}
	}
}
