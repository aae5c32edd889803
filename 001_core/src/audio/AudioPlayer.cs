/*
 * Wraps one FMOD event instance as a component. Initialize, run from Awake unless delayed, creates
 * the instance from audioEventPath, caches the listed parameters, and reads the event's "duration"
 * and "audioType" user properties and its 3D and oneshot flags. Play places 3D sounds, starts the
 * instance paused, begins an optional Volume fade-in, reports the instance to CurrentAudioMaster
 * and then unpauses it. Stop either fades Volume out before stopping or stops directly. Subclasses
 * add parameters before Awake or override Play, Stop and the lifecycle methods, and LateUpdate
 * keeps pitch matched to the game timescale.
 */
using System.Collections.Generic;
using core;
using shared;
using UnityEngine;

namespace audio
{
    public class AudioPlayer : MonoBehaviour, IPlayAndStop
    {
        [Tooltip("This should match the path to the FMOD event. E.g. \"event:/folder/eventName\"")]
        [FMODUnity.EventRef]
        [SerializeField]
        private string audioEventPath;

        [SerializeField]
        [Tooltip("If true, this AudioPlayer will not automatically Initialize.")]
        private bool shouldDelayInitialize;

        /// <summary>
        /// These names are looked up once in Initialize and become the keys of audioParamInstances;
        /// listing "Volume" enables fades in Play and Stop.
        /// </summary>
        [SerializeField]
        [Tooltip("If any parameters are defined in the FMOD event that need to be accessed, list them here.")]
        protected List<string> audioEventParams = new List<string>();
        protected Dictionary<string, FMOD.Studio.ParameterInstance> audioParamInstances = new Dictionary<string, FMOD.Studio.ParameterInstance>();
        protected FMOD.Studio.EventInstance audioEventInstance;
        private bool hasBeenInitialized;
        /// <summary>
        /// Taken from the event's "audioType" user property, and SFX when the property is missing.
        /// </summary>
        private CurrentAudioMaster.AudioType myAudioType;

        [SerializeField]
        [Tooltip("Ignored for 2D sounds. For 3D sounds, from where should audio emit? If not specified, this AudioPlayer's object is used.")]
        private Transform audioSourcePosition;
        [SerializeField]
        [Tooltip("Ignored for 2D sounds. For 3D sounds, if the source should follow a Rigidbody, specify it here. If unspecified, attempts to find one in audioSourcePosition.")]
        private Rigidbody audioSourceRigidbody;
        /// <summary>
        /// Read from the event description, false if the query fails; Is3D also respects
        /// shouldIgnore3D.
        /// </summary>
        private bool is3D;
        /// <summary>
        /// Set to the inverse of the event's oneshot flag, and false if the query fails.
        /// </summary>
        private bool doesLoop;
        [SerializeField]
        private bool shouldIgnoreTimescale;

        [SerializeField]
        [Tooltip("If true, overrides calls to Stop (except on destruction).")]
        private bool shouldNeverStop;

        [SerializeField]
        [Tooltip("If true, if this is a 3D sound, it will play as though 2D instead.")]
        private bool shouldIgnore3D;

        /// <summary>
        /// Holds the current fade, so each Play or Stop can cancel it before starting a new one and
        /// two lerps never compete for Volume.
        /// </summary>
        private Coroutine outstandingCoroutine;

        public string AudioEventPath {
            set { audioEventPath = value; }
            }
        /// <summary>
        /// Null unless the event has a "duration" user property; SetPlaybackPosition and stop times
        /// in subclasses do nothing without it.
        /// </summary>
        public float? AudioDuration {
            get; private set;
            }
        private bool Is3D {
            get { return is3D && !shouldIgnore3D; }
            }
        public bool ShouldIgnoreTimescale {
            set { shouldIgnoreTimescale = value; }
            }

        #region IPlayAndStop

        /// <param name="fadeInTime">Ignored if "Volume" is not a defined parameter</param>
        public virtual void Play(float fadeInTime = 0f)
        {
            // A 3D sound follows a Rigidbody when one is found; otherwise it gets one fixed
            // position taken at play time. audioSourcePosition is filled in by Initialize.
            if (Is3D) {
                if (audioSourceRigidbody == null) {
                    audioSourceRigidbody = audioSourcePosition.GetComponent<Rigidbody>();
                }
                if (audioSourceRigidbody != null) {
                    FMODUnity.RuntimeManager.AttachInstanceToGameObject(audioEventInstance, audioSourcePosition, audioSourceRigidbody);
                }
                else {
                    audioEventInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(audioSourcePosition.position));
                }
            }
            if (outstandingCoroutine != null) {
                StopCoroutine(outstandingCoroutine);
            }
            // The instance is started paused and only unpaused after the fade has begun and the
            // master has been told about it.
            audioEventInstance.setPaused(true);
            audioEventInstance.start();
            if (audioParamInstances.ContainsKey("Volume")) {
                outstandingCoroutine = StartCoroutine(Coroutines.LerpArbitrary(f => { audioParamInstances["Volume"].setValue(f); }
                    , 0f, 1f, !shouldIgnoreTimescale, fadeInTime, CoroutineLerps.Linear));
            }
            CurrentAudioMaster.Instance.ReportNewAudio(audioEventInstance, myAudioType);
            audioEventInstance.setPaused(false);
        }

        public virtual void Stop(bool isImmediate, float fadeOutTime = 0.4f)
        {
            // OnDestroy clears this flag first, so destruction always stops the sound.
            if (shouldNeverStop) {
                return;
            }
            // Cancelling the fade-in keeps it from raising Volume while the fade-out lowers it.
            if (outstandingCoroutine != null) {
                StopCoroutine(outstandingCoroutine);
            }

            // This branch fades Volume to 0, then stops the event instance.
            if (!isImmediate && audioParamInstances.ContainsKey("Volume")) {
                outstandingCoroutine = StartCoroutine(Coroutines.LerpArbitrary(f => { audioParamInstances["Volume"].setValue(f); }
                    , 1f, 0f, !shouldIgnoreTimescale, fadeOutTime, CoroutineLerps.Linear, () => audioEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT)));
            }
            else if (audioEventInstance != null) {
                audioEventInstance.stop(isImmediate ? FMOD.Studio.STOP_MODE.IMMEDIATE : FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }

        #endregion

        /// <param name="fadeInTime">Ignored if "Volume" is not a defined parameter</param>
        public void PlayIfNotAlready(float fadeInTime = 0f)
        {
            // The default of PLAYING means a failed query plays nothing. Only STOPPED restarts, so
            // an instance that is starting or stopping is left as it is.
            FMOD.Studio.PLAYBACK_STATE playbackState = FMOD.Studio.PLAYBACK_STATE.PLAYING;
            audioEventInstance.getPlaybackState(ref playbackState);
            if (playbackState == FMOD.Studio.PLAYBACK_STATE.STOPPED) {
                Play(fadeInTime);
            }
        }

        /// <summary>
        /// Makes the same report to CurrentAudioMaster that Play makes, for the current instance
        /// and type.
        /// </summary>
        public void ForceVolumeRefresh()
        {
            CurrentAudioMaster.Instance.ReportNewAudio(audioEventInstance, myAudioType);
        }

        public virtual void Awake()
        {
            if (!shouldDelayInitialize) {
                Initialize();
            }
        }

        /// <summary>
        /// Names not listed in audioEventParams are silently ignored.
        /// </summary>
        public void SetParameter(string parameterName, float parameterValue)
        {
            if (audioParamInstances.ContainsKey(parameterName)) {
                audioParamInstances[parameterName].setValue(parameterValue);
            }
        }

        /// <summary>
        /// With an 8 s duration, 0.25 seeks to 2000 ms; without a duration it does nothing.
        /// </summary>
        public void SetPlaybackPosition(float normalizedPosition)
        {
            if (AudioDuration.HasValue) {
                int targetPositionMs = (int) (1000f * normalizedPosition * AudioDuration.Value);
                audioEventInstance.setTimelinePosition(targetPositionMs);
            }
        }

        /// <summary>
        /// Only the position is set; velocity, forward and up keep the struct's zero defaults.
        /// </summary>
        public void SetSourcePosition(Vector3 position)
        {
            FMOD.ATTRIBUTES_3D audioPosition = new FMOD.ATTRIBUTES_3D {
                position = { x = position.x, y = position.y, z = position.z }
                };
            audioEventInstance.set3DAttributes(audioPosition);
        }

        public virtual void Initialize()
        {
            if (hasBeenInitialized) {
                return;
            }

            // If creation throws, hasBeenInitialized stays false and a later Initialize call tries
            // again.
            try {
                audioEventInstance = FMODUnity.RuntimeManager.CreateInstance(audioEventPath);
            }
            catch {
                return;
            }

            audioParamInstances.Clear();
            for (int i = 0; i < audioEventParams.Count; ++i) {
                FMOD.Studio.ParameterInstance instance;
                audioEventInstance.getParameter(audioEventParams[i], out instance);
                // Dictionary.Add throws if audioEventParams lists the same name twice.
                audioParamInstances.Add(audioEventParams[i], instance);
            }

            FMOD.Studio.EventDescription eventDescription;
            audioEventInstance.getDescription(out eventDescription);

            FMOD.Studio.USER_PROPERTY durationProperty = new FMOD.Studio.USER_PROPERTY();
            FMOD.RESULT result = eventDescription.getUserProperty("duration", ref durationProperty);
            if (result == FMOD.RESULT.OK) {
                AudioDuration = durationProperty.floatvalue;
            }

            FMOD.Studio.USER_PROPERTY audioTypeProperty = new FMOD.Studio.USER_PROPERTY();
            result = eventDescription.getUserProperty("audioType", ref audioTypeProperty);
            if (result == FMOD.RESULT.OK) {
                // Enum.Parse throws if the property's string is not an AudioType name.
                myAudioType = (CurrentAudioMaster.AudioType) System.Enum.Parse(typeof(CurrentAudioMaster.AudioType), audioTypeProperty.stringvalue);
            }
            else {
                myAudioType = CurrentAudioMaster.AudioType.SFX;
            }

            result = eventDescription.is3D(ref is3D);
            if (result != FMOD.RESULT.OK) {
                is3D = false;
            }

            result = eventDescription.isOneshot(ref doesLoop);
            doesLoop = !doesLoop;
            if (result != FMOD.RESULT.OK) {
                doesLoop = false;
            }

            // The source position falls back to the Rigidbody's transform, then to this transform,
            // and the starting position is set here.
            if (Is3D) {
                if (audioSourcePosition == null) {
                    if (audioSourceRigidbody != null) {
                        audioSourcePosition = audioSourceRigidbody.transform;
                    }
                    else {
                        audioSourcePosition = transform;
                    }
                }
                audioEventInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(audioSourcePosition.position));
            }

            hasBeenInitialized = true;
        }

        /// <summary>
        /// Stops immediately, then releases the instance.
        /// </summary>
        public virtual void OnDestroy()
        {
            // Should always stop on destruction.
            shouldNeverStop = false;
            Stop(true);
            if (audioEventInstance != null) {
                audioEventInstance.release();
            }
        }

        public virtual void LateUpdate()
        {
            if (audioEventInstance != null && !shouldIgnoreTimescale) {
                audioEventInstance.setPitch(time.Time.timeScale);
            }
        }
    }
}
