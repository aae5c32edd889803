/*
 * Plays the inherited audio when a collision proxy reports an enter, and can fade it out on exit
 * with the default 0.4 s. With shouldIgnoreRepeats, each GameObject triggers playback only on its
 * first enter. Nothing here removes entries from repeats, so a re-entering object stays silent.
 */
using System.Collections.Generic;
using shared;
using UnityEngine;

namespace audio
{
    public class AudioPlayCollision : AudioPlayer, IHaveCollisionProxy
    {
        [SerializeField]
        [Tooltip("If true, this will not play on repeat collisions.")]
        private bool shouldIgnoreRepeats;
        [SerializeField]
        [Tooltip("If true, this will stop when a collision exits.")]
        private bool shouldStopOnExit;
        private List<GameObject> repeats = new List<GameObject>();

        #region IHaveCollisionProxy

        public void HandleCollisionEnter(GameObject other, string args)
        {
            if (!shouldIgnoreRepeats) {
                Play();
                return;
            }

            if (!repeats.Contains(other)) {
                repeats.Add(other);
                Play();
            }
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
            if (shouldStopOnExit) {
                Stop(false);
            }
        }

        #endregion
    }
}
