namespace time {
	/// <summary>
	/// The game's own clock on top of the engine's: game time stops while the game is paused, and timeScale speeds or
	/// slows it.
	/// </summary>
	public class Time : UnityEngine.MonoBehaviour {
		static bool isPaused_s;
		static float timeScale_s = 1f;

		public static bool IsPaused() {
			return isPaused_s;
		}

		public static void SetPaused(bool isPaused) {
			isPaused_s = isPaused;
		}

		/// <summary>
		/// 0 while paused, so whatever follows it (sound pitch, movement) stops too.
		/// </summary>
		public static float timeScale {
			get { return isPaused_s ? 0f : timeScale_s; }
			set { timeScale_s = value; }
		}

		public static float deltaTime => UnityEngine.Time.deltaTime * timeScale;

		/// <summary>
		/// The frame's time whether paused or not, for what keeps running in the pause menu.
		/// </summary>
		public static float deltaTimeNoPause => UnityEngine.Time.deltaTime;
	}
}
