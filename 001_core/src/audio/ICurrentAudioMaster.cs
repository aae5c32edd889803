/*
 * Lets audio code report a new FMOD event instance and its audio type.
 */
using FMOD.Studio;
using UnityEngine;


namespace audio {
	public interface ICurrentAudioMaster {
		void ReportNewAudio(EventInstance newAudio, CurrentAudioMaster.AudioType newAudioType);
	}
}
