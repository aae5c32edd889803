/*
 * Plays a list of FMOD events as one continuous shuffled playlist whose position is kept in the
 * save file. Initialize makes sure the seed and time flags exist, shuffles the paths using the
 * saved seed, walks the track durations to find which track and offset the saved total time falls
 * in, and creates one instance per track. OnUpdate, registered with the slow updater, advances
 * both clocks and switches to the next track when one ends. OnDestroy stops playback and saves the
 * total. Play, Stop and LateUpdate act on the current track and are only usable after Initialize.
 */
using System.Collections.Generic;
using core;
using shared;
using time;
using UnityEngine;
using Time = time.Time;

namespace audio
{
    public class AudioCycleMultiple : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("This will be shuffled when the game begins, and then playback position will be recorded.")]
        [FMODUnity.EventRef]
        [UnityEngine.Serialization.FormerlySerializedAs("audioEventPath")]
        private List<string> audioEventPaths;

        [SerializeField]
        [Tooltip("Unique strings to save this player's info in the save file.")]
        private string playbackFlagTime;
        [SerializeField]
        [Tooltip("Unique strings to save this player's info in the save file.")]
        private string playbackFlagSeed;

        /// <summary>
        /// One instance per path, in shuffled order, so an index here matches the same index in
        /// audioEventPaths.
        /// </summary>
        private List<FMOD.Studio.EventInstance> audioEventInstances = new List<FMOD.Studio.EventInstance>();
        /// <summary>
        /// Seconds from the start of the shuffled list to the current point; this is the value
        /// saved and restored.
        /// </summary>
        private float playbackTimeCurrent_total;
        /// <summary>
        /// Seconds into the current track; Play starts the track from this offset.
        /// </summary>
        private float playbackTimeCurrent_track;
        private int playbackIndexCurrent;
        private float currentAudioDuration;
        private bool hasBeenInitialized;
        private CurrentAudioMaster.AudioType myAudioType = CurrentAudioMaster.AudioType.Music;
        public string PlaybackFlagTime {
            get { return playbackFlagTime; }
            }
        public string PlaybackFlagSeed {
            get { return playbackFlagSeed; }
            }
        /// <summary>
        /// When set, pitch stays at 1 and LateUpdate keeps advancing the playlist while the game is
        /// paused.
        /// </summary>
        public bool ForceIgnoreTimeScale {
            private get; set;
            }

        /// <summary>
        /// Only when the seed flag is absent does this reset the saved time to 0 and draw a new
        /// seed, so an existing seed keeps both the order and the saved position.
        /// </summary>
        public void CheckForPlaybackFlag()
        {
            if (Game.Instance.Save.IsFlagSet(playbackFlagSeed) == false) {
                Game.Instance.Save.SetFlag(playbackFlagTime, 0d);
                Game.Instance.Save.SetFlag(playbackFlagSeed, core.Random.Range(0, int.MaxValue));
            }
        }

        public void Initialize()
        {
            if (hasBeenInitialized) {
                return;
            }

            CheckForPlaybackFlag();

            // The shuffle runs inside a RandomTemp scope built from the saved seed, so the order
            // depends on that seed.
            using (new core.random.RandomTemp((int) Game.Instance.Save.TryGetFlag(playbackFlagSeed).Value)) {
                audioEventPaths.Shuffle();
            }
            playbackTimeCurrent_total = (float) Game.Instance.Save.TryGetFlag(playbackFlagTime).Value;
            playbackTimeCurrent_track = playbackTimeCurrent_total;
            float timeLeft = playbackTimeCurrent_track;
            // Subtracts each duration from the saved total until it goes negative. With durations
            // 60, 90 and 45 s and a total of 100: track 0 leaves 40, track 1 leaves -50 and stops
            // the loop, giving index 1 with 40 s into that track.
            for (playbackIndexCurrent = 0; playbackIndexCurrent < audioEventPaths.Count; ++playbackIndexCurrent) {
                audioEventInstances.Add(FMODUnity.RuntimeManager.CreateInstance(audioEventPaths[playbackIndexCurrent]));
                float trackDuration = GetMusicDuration(audioEventInstances[playbackIndexCurrent]);
                playbackTimeCurrent_track = timeLeft;
                currentAudioDuration = trackDuration;
                timeLeft -= trackDuration;
                if (timeLeft < 0f) {
                    break;
                }
            }
            // The first loop created instances only up to the chosen index; this adds the rest so
            // every path has one.
            for (int i = playbackIndexCurrent + 1; i < audioEventPaths.Count; i++) {
                audioEventInstances.Add(FMODUnity.RuntimeManager.CreateInstance(audioEventPaths[i]));
            }

            Game.Instance.Updater.RegisterForUpdateSlow(OnUpdate);
            hasBeenInitialized = true;
        }

        public void OnDestroy()
        {
            if (!hasBeenInitialized) {
                return;
            }

            Stop(true);

            Game.Instance.Updater.UnregisterForUpdateSlow(OnUpdate);
            // Saving the total lets the next Initialize resume at the same track and offset.
            Game.Instance.Save.SetFlag(playbackFlagTime, playbackTimeCurrent_total, true);
        }

        /// <summary>
        /// Converts the event's length from milliseconds to seconds, e.g. 90500 becomes 90.5. On
        /// failure it logs and returns 0, which makes OnUpdate treat the track as already finished.
        /// </summary>
        private static float GetMusicDuration(FMOD.Studio.EventInstance eventInstance)
        {
            FMOD.Studio.EventDescription eventDescription;
            eventInstance.getDescription(out eventDescription);
            int totalLengthMs;
            FMOD.RESULT result = eventDescription.getLength(out totalLengthMs);
            if (result != FMOD.RESULT.OK) {
                core.Logger.Error("Could not get duration of audio to cycle.");
                return 0f;
            }
            return totalLengthMs / 1000f;
        }

        public void Play(bool isImmediate)
        {
            FMOD.Studio.ParameterInstance volumeParam;
            // A 40 s offset becomes 40000 ms.
            int startPositionMs = (int) (1000f * playbackTimeCurrent_track);
            // The fade-in (0 to 1 over 1 s) or the direct set to 1 only happens if the event
            // defines a "Volume" parameter.
            if (audioEventInstances[playbackIndexCurrent].getParameter("Volume", out volumeParam) == FMOD.RESULT.OK) {
                if (!isImmediate) {
                    StartCoroutine(Coroutines.LerpArbitrary(f => { volumeParam.setValue(f); }, 0f, 1f, true, 1f, CoroutineLerps.Linear));
                }
                else {
                    volumeParam.setValue(1f);
                }
            }
            audioEventInstances[playbackIndexCurrent].setTimelinePosition(startPositionMs);
            audioEventInstances[playbackIndexCurrent].start();

            // Each newly started track is reported to CurrentAudioMaster as Music.
            CurrentAudioMaster.Instance.ReportNewAudio(audioEventInstances[playbackIndexCurrent], myAudioType);
        }

        public void Stop(bool isImmediate)
        {
            // A gradual stop fades Volume from 1 to 0 over 0.75 s and then stops with
            // ALLOWFADEOUT; without a Volume parameter it falls back to an immediate stop.
            if (!isImmediate) {
                FMOD.Studio.ParameterInstance volumeParam;
                if (audioEventInstances[playbackIndexCurrent].getParameter("Volume", out volumeParam) == FMOD.RESULT.OK) {
                    StartCoroutine(Coroutines.LerpArbitrary(f => { volumeParam.setValue(f); }, 1f, 0f, true, 0.75f,
                        CoroutineLerps.Linear, () => { audioEventInstances[playbackIndexCurrent].stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT); }));
                }
                else {
                    isImmediate = true;
                }
            }

            if (isImmediate) {
                audioEventInstances[playbackIndexCurrent].stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
        }

        private void OnUpdate(float dt)
        {
            playbackTimeCurrent_total += dt;
            playbackTimeCurrent_track += dt;
            // When a track ends, playback moves to the next one from 0, and the total drops the
            // time past the track's end, so it stays the position in the shuffled list. After the
            // last track it wraps to the first and resets the total.
            if (playbackTimeCurrent_track >= currentAudioDuration) {
                Stop(true);
                // With a 60 s track, a track time of 60.3 and a total of 160.3, the total becomes
                // 160.0.
                playbackTimeCurrent_total -= playbackTimeCurrent_track - currentAudioDuration;
                playbackIndexCurrent += 1;
                playbackTimeCurrent_track = 0f;
                if (playbackIndexCurrent >= audioEventInstances.Count) {
                    playbackIndexCurrent = 0;
                    playbackTimeCurrent_total = 0f;
                }
                // The new track's duration is read again so the next end check uses it.
                currentAudioDuration = GetMusicDuration(audioEventInstances[playbackIndexCurrent]);
                // The next track starts at offset 0 with Volume set to 1 at once.
                Play(true);
            }
        }

        public void LateUpdate()
        {
            if (!hasBeenInitialized) {
                return;
            }

            // Pitch follows the game timescale each frame, e.g. 0.5 gives half pitch, unless
            // ForceIgnoreTimeScale is set.
            audioEventInstances[playbackIndexCurrent].setPitch(ForceIgnoreTimeScale ? 1f : Time.timeScale);
            if (ForceIgnoreTimeScale && Time.IsPaused()) {
                // While paused with ForceIgnoreTimeScale, the playlist clock advances by the
                // unpaused delta, so tracks still switch.
                OnUpdate(Time.deltaTimeNoPause);
            }
        }
    }
}
