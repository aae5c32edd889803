/*
 * Fallback IGame that logs a warning when it is created and sets up only an updater and a
 * messenger. Save, Time, SceneChanger and CurrentPlayers return fields that are never assigned, so
 * they are null. The other members return null or false, and its methods do nothing.
 */
using System.Collections.Generic;

using UnityEngine;

namespace core {
	public class GameDefault : IGame {
		public GameDefault() {
			Logger.Warning("GameDefault is being used!");
			this.updater = new time.UpdaterNull();
			this.messenger = new Messenger();
		}
		
		// IGame
		public shared.Save Save { get { return this.save; } }
		public time.Time Time { get { return this.time; } }
		public time.Updater Updater { get { return this.updater; } }
		public Messenger Messenger { get { return this.messenger; } }
		public shared.SceneChanger SceneChanger => this.sceneChanger;
		public shared.SceneEntryPoint CurrentScene => null;
		public void SetAsCurrentScene(shared.SceneEntryPoint currentScene) {}
		public IList<player.PlayerProfile> CurrentPlayers => this.currentPlayers;
		public player.PlayerProfile MenuPlayer => null;
		public player.PlayerProfile DefaultPlayerBackup => null;
		public bool IsApplicationQuitting => false;
		public board.monster.MonsterScorer MonsterScorer => null;
		public void ReloadCurrentPlayers() {}
		public void OnMainMenuEnter() {}

		shared.Save save;
		time.Time time;
		time.Updater updater;
		shared.SceneChanger sceneChanger;
		Messenger messenger;
		List<player.PlayerProfile> currentPlayers;
	}
}
