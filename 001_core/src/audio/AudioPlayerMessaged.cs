/*
 * Plays the inherited audio when an observed IObservable sends a message equal to one of
 * expectedMessages, compared ordinal and case-insensitive. If targetObservable holds a result,
 * Start subscribes to it and OnDestroy unsubscribes after the base stops and releases the
 * instance. Alerts from any observable are accepted, not only from targetObservable.
 */
using System;
using System.Collections.Generic;
using core;
using UnityEngine;

namespace audio
{
    public class AudioPlayerMessaged : AudioPlayer, IObserver
    {
        [SerializeField]
        [Tooltip("When any of these strings is received from an observee, I'll play my audio file, assuming it's a oneshot.")]
        private string[] expectedMessages;

        [SerializeField]
        [Tooltip("If specified, this will subscribe to its alert on Start.")]
        private IObservableContainer targetObservable;

        #region Classes

        /// <summary>
        /// A serializable holder for a list of these players.
        /// </summary>
        [Serializable]
        public class ListOf
        {
            public List<AudioPlayerMessaged> list;
        }

        #endregion

        #region Monobehaviour

        public void Start()
        {
            if (targetObservable != null && targetObservable.Result != null) {
                targetObservable.Result.AddObserver(this);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (targetObservable != null && targetObservable.Result != null) {
                targetObservable.Result.RemoveObserver(this);
            }
        }

        #endregion
        #region IObserver

        public void Alert(IObservable observee, string additionalInfo)
        {
            // Each matching entry calls Play, so duplicate entries restart the audio more than
            // once for one message.
            foreach (string expectedMessage in expectedMessages) {
                if (additionalInfo.Equals(expectedMessage, StringComparison.OrdinalIgnoreCase)) {
                    Play();
                }
            }
        }

        #endregion
    }
}
