/*
 * Plays with an optional fade-in defaulting to 0, and stops immediately or over a fade-out time.
 */
namespace audio {
	public interface IPlayAndStop {
		void Play(float fadeInTime = 0f);
		void Stop(bool isImmediate, float fadeOutTime);
	}
}
