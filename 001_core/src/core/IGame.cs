using board.monster;
using shared;
using player;
using System.Collections.Generic;


namespace core {
	public interface IGame {

		Save Save { get; }

		time.Time Time { get; }

		time.Updater Updater { get; }

		Messenger Messenger { get; }

		SceneChanger SceneChanger { get; }

		SceneEntryPoint CurrentScene { get; }

		/// <summary>
		/// Scene entry points register here; CurrentScene reflects the one set.
		/// </summary>
		void SetAsCurrentScene(SceneEntryPoint currentScene);

		/// <summary>
		/// Best way to retrieve current selected PlayerProfile
		/// </summary>
		PlayerProfile MenuPlayer { get; }

		/// <summary>
		/// Backup profile; ReloadCurrentPlayers refreshes it along with CurrentPlayers.
		/// </summary>
		PlayerProfile DefaultPlayerBackup { get; }

		/// <summary>
		/// Best way to retrieve new PlayerProfiles list
		/// </summary>
		IList<PlayerProfile> CurrentPlayers { get; }

		/// <summary>
		/// Reloads current and backup players
		/// </summary>
		void ReloadCurrentPlayers();

		void OnMainMenuEnter();

		bool IsApplicationQuitting { get; }

		/// <summary>
		/// Game-level score and animation data
		/// </summary>
		MonsterScorer MonsterScorer { get; }
	}
}
