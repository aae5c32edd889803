/*
 * Plays a target audio whenever an observed alerter sends a message of the form "Play audio <tag>"
 * and the tag equals audioTag. Start finds the alerter (from goWithAlerter's children when none is
 * assigned) and registers as its observer, and OnDestroy unregisters. Alerts from other
 * observables, messages that don't fit the pattern, and other tags are ignored.
 */
using System.Text.RegularExpressions;
using core;
using UnityEngine;

namespace audio
{
    public class AudioAnimationEvent : MonoBehaviour, IObserver
    {
        /// <summary>
        /// The pattern is case-sensitive, must match from the start of the string, and captures the
        /// rest of it, so "Play audio Step" yields "Step".
        /// </summary>
        private static readonly Regex additionalInfoRegex_c = new Regex(@"^Play audio (.+)");

        [SerializeField]
        [Tooltip("Search for an IObservable on Start in itself or its children.")]
        private GameObject goWithAlerter;

        [SerializeField]
        [Tooltip("Will be retrieved at Start from self or children if not specified.")]
        private IObservable animatorAlerter;

        [SerializeField]
        [Tooltip("Assumed to be a oneshot, or at least to not require a call to Stop.")]
        private IPlayAndStopContainer targetAudio;

        [SerializeField]
        [Tooltip("For identifying the correct audio to play. Animator should call with additionalInfo = \"Play audio <Y>\", where <Y> equals this.")]
        private string audioTag;

        #region Monobehaviour

        public void Start()
        {
            if (animatorAlerter == null) {
                // goWithAlerter must be set whenever animatorAlerter is left empty.
                animatorAlerter = goWithAlerter.GetComponentInChildren<IObservable>();
            }
            animatorAlerter.AddObserver(this);
        }

        public void OnDestroy()
        {
            animatorAlerter.RemoveObserver(this);
        }

        #endregion
        #region IObserver

        public void Alert(IObservable observee, string additionalInfo)
        {
            if (observee.Equals(animatorAlerter)) {
                Match m = additionalInfoRegex_c.Match(additionalInfo);
                if (m.Success) {
                    // The comparison is exact and ordinal.
                    if (m.Groups[1].Value == audioTag) {
                        targetAudio.Result.Play();
                    }
                }
            }
        }

        #endregion
    }
}
