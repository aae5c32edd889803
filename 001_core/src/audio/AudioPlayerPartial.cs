/*
 * Plays only part of a longer event by pausing once the timeline passes stopAtTime.
 * SetStopTimeNormalized sets that point as a fraction of AudioDuration. Update polls the timeline
 * and calls Reset past it, which pauses, parks the position at the stop point and clears the
 * limit. Play on a still-playing instance just unpauses it and continues from there, while Play on
 * a stopped instance goes through the base start.
 */
using time;
using UnityEngine;

namespace audio
{
    public class AudioPlayerPartial : AudioPlayer
    {
        /// <summary>
        /// Time at which this should pause playback.
        /// Used to play only part of a longer sample.
        /// </summary>
        private float stopAtTime = float.MaxValue;
        private bool isPaused;

        #region IPlayAndStop

        /// <param name="fadeInTime">Ignored if "Volume" is not a defined parameter</param>
        public override void Play(float fadeInTime = 0f)
        {
            FMOD.Studio.PLAYBACK_STATE playbackState = FMOD.Studio.PLAYBACK_STATE.STOPPED;
            audioEventInstance.getPlaybackState(ref playbackState);
            if (playbackState == FMOD.Studio.PLAYBACK_STATE.PLAYING) {
                audioEventInstance.setPaused(false);
                isPaused = false;
            }
            else {
                base.Play(fadeInTime);
                isPaused = false;
            }
        }

        public override void Stop(bool isImmediate, float fadeOutTime = 0.4f)
        {
            base.Stop(isImmediate, fadeOutTime);
            // Stopping also clears the limit, so the next Play runs to the end unless a new stop
            // time is set.
            stopAtTime = float.MaxValue;
        }

        #endregion
        #region Monobehaviour

        public void Update()
        {
            FMOD.Studio.PLAYBACK_STATE playbackState = FMOD.Studio.PLAYBACK_STATE.STOPPED;
            audioEventInstance.getPlaybackState(ref playbackState);
            // isPaused catches instances that are paused but still report PLAYING.
            if (playbackState != FMOD.Studio.PLAYBACK_STATE.PLAYING || isPaused) {
                return;
            }

            int pos = 0;
            if (audioEventInstance.getTimelinePosition(ref pos) != FMOD.RESULT.OK) {
                return;
            }
            float time_s = pos / 1000f;
            if (time_s > stopAtTime) {
                Reset();
            }
        }

        #endregion

        #region Public

        public void Reset()
        {
            audioEventInstance.setPaused(true);
            isPaused = true;
            audioEventInstance.setTimelinePosition((int) (1000f * stopAtTime));
            stopAtTime = float.MaxValue;
        }

        public void SetStopTimeNormalized(float timeNmlz)
        {
            // With a 10 s duration, 0.3 gives a stop at 3 s; without a duration there is no limit.
            stopAtTime = (AudioDuration.HasValue) ? timeNmlz * AudioDuration.Value : float.MaxValue;
        }

        #endregion
    }
}
