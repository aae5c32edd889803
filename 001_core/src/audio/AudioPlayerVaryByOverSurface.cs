/*
 * Picks one of several AudioPlayers by what lies under castOrigin. A raycast along castVector, up
 * to its length, checks the hit object for each type named in targetComponentTypes in order, and
 * plays the option at the index of the first match. A miss, names that don't resolve, or no match
 * play the last option. Stop stops every option.
 */
using UnityEngine;

namespace audio
{
    public class AudioPlayerVaryByOverSurface : MonoBehaviour, IPlayAndStop
    {
        [SerializeField]
        [Tooltip("Expected to be one fewer than audioOptions, with the last audioOption being the default. Similar syntax to the others.")]
        private string[] targetComponentTypes;

        [SerializeField]
        private AudioPlayer[] audioOptions;

        [SerializeField]
        private Transform castOrigin;
        [SerializeField]
        private Vector3 castVector;

        #region IPlayAndStop

        public void Play(float fadeTime = 0f)
        {
            // With no options, Play does nothing.
            if (audioOptions.Length == 0) {
                return;
            }

            RaycastHit hit;
            bool didHit = Physics.Raycast(castOrigin.position, castVector.normalized, out hit, castVector.magnitude);

            if (didHit) {
                for (int i = 0; i < targetComponentTypes.Length; ++i) {
                    // Type names are resolved again on each Play.
                    System.Type comparisonType = System.Type.GetType(targetComponentTypes[i]);
                    if (comparisonType == null) {
                        continue;
                    }
                    if (hit.collider.gameObject.GetComponent(comparisonType) != null) {
                        audioOptions[i].Play();
                        return;
                    }
                }
            }

            audioOptions[audioOptions.Length - 1].Play();
        }

        public void Stop(bool isImmediate, float fadeTime = 0.4f)
        {
            for (int i = 0; i < audioOptions.Length; ++i) {
                audioOptions[i].Stop(isImmediate, fadeTime);
            }
        }

        #endregion
    }
}
