using System.Collections.Generic;
using player;

namespace shared
{
	/// <summary>
	/// What the save file holds. Controller remaps are keyed by the device instance GUID string.
	/// </summary>
	public class SaveData
	{
		public Dictionary<string, double> Flags { get; set; } = new Dictionary<string, double>();

		public Dictionary<string, SavedRemapping> CustomControllerMaps { get; set; } =
			new Dictionary<string, SavedRemapping>();

		public BoardSaveData DefaultBoard { get; set; } = new BoardSaveData();

		/// <summary>
		/// The volume levels of the options, all at full in a new save.
		/// </summary>
		public audio.CurrentAudioMaster.AudioConfig AudioConfig { get; set; } = new audio.CurrentAudioMaster.AudioConfig
		{
			MasterVolume_All = 1, MasterVolume_Sfx = 1, MasterVolume_Music = 1, MasterVolume_Voice = 1
		};

		public BoardSaveData GetDefaultBoard()
		{
			return DefaultBoard;
		}
	}

	/// <summary>
	/// A board's players, one for each seat in seat order: the character each plays and who controls it.
	/// A new board has the first player human and the others computer players.
	/// </summary>
	public class BoardSaveData
	{
		public List<PlayerData> Players { get; set; } = new List<PlayerData>
		{
			new PlayerData { PlayerIndex = 0, Character = "Red", InputType = PlayerProfile.PlayerType.Human },
			new PlayerData { PlayerIndex = 1, Character = "Blue", InputType = PlayerProfile.PlayerType.AI_Easy },
			new PlayerData { PlayerIndex = 2, Character = "Green", InputType = PlayerProfile.PlayerType.AI_Medium },
			new PlayerData { PlayerIndex = 3, Character = "Yellow", InputType = PlayerProfile.PlayerType.AI_Hard }
		};
	}
}
