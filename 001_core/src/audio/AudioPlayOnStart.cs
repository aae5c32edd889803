using UnityEngine;

namespace audio
{
    /// <summary>
    /// Awake fires, then calls Play() at Start.
    /// </summary>
    public class AudioPlayOnStart : AudioPlayer
    {
        #region Monobehaviour

        public void Start()
        {
            // Plays with no fade-in, once, after Awake has created the instance.
            Play(0f);
        }

        #endregion
    }
}
