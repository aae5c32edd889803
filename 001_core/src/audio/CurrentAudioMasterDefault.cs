/*
 * Installs itself as CurrentAudioMaster.Instance on construction, and ReportNewAudio does nothing
 * with the audio it is given.
 */
using core;

namespace audio
{
    public class CurrentAudioMasterDefault : ICurrentAudioMaster
    {
        public CurrentAudioMasterDefault()
        {
            CurrentAudioMaster.Instance = this;
        }

        public void ReportNewAudio(FMOD.Studio.EventInstance newAudio, CurrentAudioMaster.AudioType newAudioType)
        {
            return;
        }
    }
}
