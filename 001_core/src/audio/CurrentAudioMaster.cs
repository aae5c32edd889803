/*
 * Scales FMOD event instance volume by volume settings kept in the game's save data. One shared
 * instance is created on first read of Instance, and its constructor clamps each stored volume
 * into 0..1 in place. ReportNewAudio multiplies the overall volume by the category volume, squares
 * it and applies it.
 */
using core;
using System;

namespace audio
{
	public class CurrentAudioMaster : ICurrentAudioMaster
	{
		public enum AudioType
		{
			SFX = 0,
			Music = 1,
			Voice = 2
		}

		public class AudioConfig
		{
			[YamlDotNet.Serialization.YamlMember(Alias = "MasterVolumeAll")]
			public double MasterVolume_All
			{
				get;
				set;
			}

			[YamlDotNet.Serialization.YamlMember(Alias = "MasterVolumeSfx")]
			public double MasterVolume_Sfx
			{
				get;
				set;
			}

			[YamlDotNet.Serialization.YamlMember(Alias = "MasterVolumeMusic")]
			public double MasterVolume_Music
			{
				get;
				set;
			}

			[YamlDotNet.Serialization.YamlMember(Alias = "MasterVolumeVoice")]
			public double MasterVolume_Voice
			{
				get;
				set;
			}
		}

		private static ICurrentAudioMaster instance;

		/// <summary>
		/// Reading creates the default instance, so save data must be loaded first; a set after
		/// that is refused with a warning.
		/// </summary>
		public static ICurrentAudioMaster Instance
		{
			get
			{
				if (CurrentAudioMaster.instance == null)
				{
					CurrentAudioMaster.instance = new CurrentAudioMaster();
				}
				return CurrentAudioMaster.instance;
			}
			set
			{
				if (CurrentAudioMaster.instance == null)
				{
					CurrentAudioMaster.instance = value;
				}
				else
				{
					Logger.Warning("Trying to set CurrentAudioMaster after it is already initialized is not allowed.");
				}
			}
		}

		public CurrentAudioMaster()
		{
			CurrentAudioMaster.AudioConfig audioConfig = Game.Instance.Save.saveData.AudioConfig;
			// 1.3 becomes 1 and -0.2 becomes 0.
			audioConfig.MasterVolume_All = Math.Min(1, Math.Max(0, audioConfig.MasterVolume_All));
			audioConfig.MasterVolume_Sfx = Math.Min(1, Math.Max(0, audioConfig.MasterVolume_Sfx));
			audioConfig.MasterVolume_Music = Math.Min(1, Math.Max(0, audioConfig.MasterVolume_Music));
			audioConfig.MasterVolume_Voice = Math.Min(1, Math.Max(0, audioConfig.MasterVolume_Voice));
		}

		~CurrentAudioMaster()
		{
		}

		public void ReportNewAudio(FMOD.Studio.EventInstance newAudio, CurrentAudioMaster.AudioType newAudioType)
		{
			CurrentAudioMaster.AudioConfig audioConfig = Game.Instance.Save.saveData.AudioConfig;
			// Any value other than Music or Voice uses the SFX volume.
			double volume = (newAudioType == CurrentAudioMaster.AudioType.Music) ? audioConfig.MasterVolume_Music : ((newAudioType == CurrentAudioMaster.AudioType.Voice) ? audioConfig.MasterVolume_Voice : audioConfig.MasterVolume_Sfx);
			volume = audioConfig.MasterVolume_All * volume;
			// Squaring makes the scale non-linear: overall 0.5 times music 0.8 gives 0.4, which
			// becomes 0.16.
			volume *= volume;
			newAudio.setVolume((float)volume);
		}
	}
}
