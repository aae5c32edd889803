using UnityEngine;

namespace audio
{
    /// <summary>
    /// Plays on Start, after which will play whenever this GameObject is activated.
    /// Notably does not stop the Audio whenever this gets deactivated.
    /// </summary>
    public class AudioPlayOnStartAndReenable : AudioPlayer
    {
        /// <summary>
        /// OnEnable runs before Start on the first activation. This flag keeps that first enable
        /// from playing in addition to Start.
        /// </summary>
        private bool hasStarted;

        #region Monobehaviour

        public void Start()
        {
            Play(0f);
            hasStarted = true;
        }

        public void OnEnable()
        {
            if (hasStarted) {
                Play(0f);
            }
        }

        #endregion
    }
}
