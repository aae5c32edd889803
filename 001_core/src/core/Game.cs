/*
 * Runs queued actions after set delays, and holds the game-wide services object that persists
 * across scenes. DoThingsAfterTimes registers with the Updater of the IGame instance and counts
 * down its current ThingToDo by each frame's time. When the countdown expires it runs the action
 * and carries any overshoot into the next one; once the queue is empty it calls a callback and
 * unregisters. Game keeps itself across scene loads in Awake. On main menu entry it rebuilds one
 * human PlayerProfile per Rewired player, plus a backup system player and a composite menu player
 * fed by those players' inputs. Controller connect and disconnect events refresh input icons and
 * players, and a connect event also applies a saved remapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using board.monster;
using input;
using player;
using shared;
using time;
using ui;
using UnityEngine;

namespace core
{
	/// <summary>
	/// Constructing an instance starts it at once. Dispose stops it early, and the finalizer calls
	/// Dispose as well.
	/// </summary>
	public class DoThingsAfterTimes : IDisposable
	{
		/// <summary>
		/// Called once, right after the last queued action runs and before the instance unregisters
		/// from updates.
		/// </summary>
		public delegate void OnOutOfThingsToDo();

		private OnOutOfThingsToDo onOutOfThingsToDo;

		private Queue<ThingToDo> thingsToDo = new Queue<ThingToDo>();

		/// <summary>
		/// Already dequeued, and its timeUntilDoingIt is decremented in place, so a ThingToDo
		/// object that has been run once keeps its spent delay if reused.
		/// </summary>
		private ThingToDo currentThingToDo;

		private bool hasBeenDisposed;

		public class ThingToDo
		{
			public float timeUntilDoingIt;

			public IDoOnGameObject thingToDo;

			public GameObject objectToDoThingOn;

			public ThingToDo(float timeUntilDoingIt, IDoOnGameObject thingToDo,
				GameObject objectToDoThingOn)
			{
				// The delay must be strictly positive; zero or negative throws.
				if (timeUntilDoingIt <= 0f)
				{
					throw new ArgumentException(
						"Expected a positive timeUntilDoingIt when creating a ThingToDo.");
				}

				this.thingToDo = thingToDo;
				this.timeUntilDoingIt = timeUntilDoingIt;
				this.objectToDoThingOn = objectToDoThingOn;
			}

			public void DoTheThing()
			{
				// Destroyed Unity objects compare equal to null, so a destroyed target is logged
				// and skipped, and the queue still moves on.
				if (objectToDoThingOn == null)
				{
					Logger.Warning("ThingToDo had a GameObject that is now null.");
				}
				else
				{
					thingToDo.DoOnGameObject(objectToDoThingOn);
				}
			}
		}

		public DoThingsAfterTimes(OnOutOfThingsToDo onOutOfThingsToDo,
			params ThingToDo[] thingsToDo)
		{
			// At least one item is needed because the first is dequeued right away; an empty
			// params call would otherwise fail in Dequeue.
			if (thingsToDo.Length == 0)
			{
				throw new ArgumentException("Expected one or more thingsToDo for DoThingsAfterTimes.");
			}

			this.onOutOfThingsToDo = onOutOfThingsToDo;
			this.thingsToDo = new Queue<ThingToDo>(thingsToDo);
			currentThingToDo = this.thingsToDo.Dequeue();
			Game.Instance.Updater.RegisterForUpdate(OnUpdate);
		}

		public void Dispose()
		{
			if (!hasBeenDisposed)
			{
				Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
				hasBeenDisposed = true;
			}
		}

		~DoThingsAfterTimes()
		{
			Dispose();
		}

		public void OnUpdate(float t)
		{
			// Example: delays 0.5 then 0.2 with t = 0.6 leaves -0.1, so the first runs and the
			// second becomes 0.2 - 0.1 = 0.1. With t = 0.8 the second becomes -0.1 and also runs
			// in the same frame.
			currentThingToDo.timeUntilDoingIt -= t;
			while (currentThingToDo.timeUntilDoingIt <= 0f)
			{
				currentThingToDo.DoTheThing();
				if (thingsToDo.Count == 0)
				{
					onOutOfThingsToDo();
					// Returning here avoids dequeuing from the empty queue below.
					Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
					return;
				}

				// To use negative excess amount as time of next ThingToDo.
				float excess = -currentThingToDo.timeUntilDoingIt;
				currentThingToDo = thingsToDo.Dequeue();
				currentThingToDo.timeUntilDoingIt -= excess;
			}
		}
	}

	/// <summary>
	///     Initializes (or destroys) the things one would want globally in a ton of different scripts.
	///     Almost like sort of a controller class, some would say.
	/// </summary>
	public class Game : MonoBehaviour, IGame
	{
		[SerializeField]
		private Save save;

		[SerializeField]
		private time.Time time;

		[SerializeField]
		private Updater updater;

		/// <summary>
		/// Not serialized; set in Awake or created lazily by the Messenger getter.
		/// </summary>
		private Messenger messenger;

		[SerializeField]
		private SceneChanger sceneChanger;

		private SceneEntryPoint currentScene;

		/// <summary>
		/// Only created in the non-test branch of Awake, so it stays null when isTest is set.
		/// </summary>
		private MonsterScorer monsterScorer;

		[SerializeField]
		[Tooltip(
			"If a txt file exists that specifies assets to pre-cache right away, specify its Resources path here.")]
		private string resourceDelayedResourceFile;

		[SerializeField]
		[Tooltip(
			"I'm just putting this in at this point whatever. Check this for tests to ignore most of the setup.")]
		private bool isTest;

		[SerializeField]
		private string playersYamlPath = "Player/players";

		/// <summary>
		/// Index i matches Rewired player index i and, in ReloadCurrentPlayers, player slot i of
		/// the save's default board.
		/// </summary>
		protected List<PlayerProfile> currentPlayers = new List<PlayerProfile>();
		private bool isApplicationQuitting;
		private bool hasRegisteredForControllerEvents;
		private PlayerProfile compositeMenuPlayer;
		private PlayerProfile defaultPlayerBackup;

		/// <summary>
		///     Make a concrete Instance class and set it in place of this one to handle the instance
		///     of Game. Only used for unit testing because of the idiosyncrasy of weird MonoBehaviour
		///     patterns changing how objects persist / the initial order of things. Is this paying off? I
		///     have no idea
		/// </summary>
		protected static IGame instance;

		public Save Save
		{
			get { return save; }
		}

		public time.Time Time
		{
			get { return time; }
		}

		public Updater Updater
		{
			get { return updater; }
		}

		public Messenger Messenger
		{
			get
			{
				if (messenger == null)
				{
					messenger = new Messenger();
				}

				return messenger;
			}
		}

		public SceneChanger SceneChanger
		{
			get { return sceneChanger; }
		}

		public SceneEntryPoint CurrentScene
		{
			get { return currentScene; }
		}

		public void SetAsCurrentScene(SceneEntryPoint currentScene)
		{
			this.currentScene = currentScene;
		}

		public bool IsApplicationQuitting
		{
			get { return isApplicationQuitting; }
		}

		public void OnApplicationQuit()
		{
			isApplicationQuitting = true;
		}

		/// <summary>
		/// Order matters: old profiles are disposed before replacement, and RefreshMenuPlayer runs
		/// last because it reads the new players' input sources.
		/// </summary>
		public void OnMainMenuEnter()
		{
			if (save.IsFlagSet("DebugMode"))
			{
				Logger.EnableLogging(Application.persistentDataPath + "/Logs");
			}

			if (currentPlayers != null)
			{
				for (int i = 0; i < currentPlayers.Count; i++)
				{
					currentPlayers[i].Dispose();
				}
			}

			// Set currentPlayers to some new, empty things to satisfy rest of things.
			currentPlayers = new List<PlayerProfile>();
			// And remake them - no characters in there.
			for (int i = 0; i < ReInput.players.playerCount; i++)
			{
				var playerData = new PlayerData();
				playerData.PlayerIndex = i;
				PlayerProfile player = new PlayerProfile(i);
				player.SetInputSource(new InputSourceHuman(player.rewiredPlayer),
					PlayerProfile.PlayerType.Human, false);
				currentPlayers.Add(player);
			}

			// Built only once and kept across menu visits; it gets joystick 0 only if a joystick
			// is connected at that moment.
			if (defaultPlayerBackup == null)
			{
				defaultPlayerBackup = PlayerProfile.CreateSystemPlayer();
				if (ReInput.controllers.GetControllerCount(ControllerType.Joystick) > 0)
				{
					// Authorize the player to use Joystick 0 :OOOOOO
					defaultPlayerBackup.rewiredPlayer.controllers.AddController(ControllerType.Joystick, 0, false);
				}

				defaultPlayerBackup.SetInputSource(new InputSourceHuman(defaultPlayerBackup.rewiredPlayer),
					PlayerProfile.PlayerType.Human, false);
			}

			// Without this guard, each menu visit would add the handlers again and they would run
			// several times per event.
			if (!hasRegisteredForControllerEvents)
			{
				ReInput.ControllerConnectedEvent += ForceUpdateOfInputOutputsAndLoadRemap;
				ReInput.ControllerDisconnectedEvent += ForceUpdateOfInputOutputs;
				hasRegisteredForControllerEvents = true;
			}

			RefreshMenuPlayer();
		}

		public MonsterScorer MonsterScorer
		{
			get { return monsterScorer; }
		}

		public virtual IList<PlayerProfile> CurrentPlayers
		{
			get { return currentPlayers; }
		}

		/// <summary>
		///     Returns a player that has menu chops. Only one, composite.
		/// </summary>
		public PlayerProfile MenuPlayer
		{
			get { return compositeMenuPlayer; }
		}

		public PlayerProfile DefaultPlayerBackup
		{
			get { return defaultPlayerBackup; }
		}

		/// <summary>
		/// Uses the messenger field directly, so it depends on Awake having created it.
		/// </summary>
		private void ForceUpdateOfInputOutputs(ControllerStatusChangedEventArgs args)
		{
			CompositeInputIconGenerator.Reinitialize();
			messenger.SendMessage("InputOutput force refresh");
			for (int i = 0; i < currentPlayers.Count; i++)
			{
				currentPlayers[i].OnForceInputChange();
			}
		}

		private void ForceUpdateOfInputOutputsAndLoadRemap(
			ControllerStatusChangedEventArgs args)
		{
			// Keyboard connections skip the remap search but still trigger the refresh below.
			if (args.controllerType != ControllerType.Keyboard)
			{
				for (int i = 0; i < currentPlayers.Count; i++)
				{
					var player = currentPlayers[i].rewiredPlayer;
					// A player's controller is taken as its first joystick, or its keyboard if it
					// has none; only the player owning the connected controller goes on.
					Controller controller = player.controllers.joystickCount == 0
						? (Controller) player.controllers.Keyboard
						: player.controllers.Joysticks[0];
					if (controller.id != args.controllerId)
					{
						continue;
					}

					// Saved remaps are keyed by the device instance GUID string; a device with no
					// entry is skipped.
					SavedRemapping savedRemapping =
						Instance.Save.saveData.CustomControllerMaps.ContainsKey(
							controller.deviceInstanceGuid.ToString())
							? Instance.Save.saveData.CustomControllerMaps[
								controller.deviceInstanceGuid.ToString()]
							: null;
					if (savedRemapping == null)
					{
						continue;
					}

					var firstMap = player.controllers.maps.GetFirstMapInCategory(
						controller,
						RewiredConsts.Category.Default);

					// Given the player's current Default-category map; null means there is nothing
					// to apply.
					var availableMap = savedRemapping.GetNextAvailable(firstMap);
					if (availableMap == null)
					{
						continue;
					}

					currentPlayers[i].RemapControls(availableMap);
				}
			}

			ForceUpdateOfInputOutputs(args);
		}

		/// <summary>
		/// Reloads character data from playersYamlPath, then reads board slot i for each player, so
		/// the default board needs at least as many player entries as there are current players.
		/// Non-human input types get a null input source.
		/// </summary>
		public void ReloadCurrentPlayers()
		{
			CharacterDataLoader.Initialize(playersYamlPath);
			for (int i = 0; i < currentPlayers.Count; i++)
			{
				var playerData = save.saveData.GetDefaultBoard().Players[i];
				var charData = CharacterDataLoader.GetDataFor(playerData.Character);
				currentPlayers[i].Initialize(playerData, charData);
				currentPlayers[i].SetInputSource(
					playerData.InputType == PlayerProfile.PlayerType.Human
						? new InputSourceHuman(
							currentPlayers[i].rewiredPlayer)
						: null,
					playerData.InputType, false);
			}

			CompositeInputIconGenerator.Reinitialize();
		}

		/// <summary>
		/// The menu player is created once; its previous input is disposed before a new composite
		/// over every current player's input source is set.
		/// </summary>
		private void RefreshMenuPlayer()
		{
			if (compositeMenuPlayer == null)
			{
				compositeMenuPlayer = PlayerProfile.CreateSystemPlayer();
			}
			compositeMenuPlayer.DisposeInput();

			var inputSources = new List<IInputSource>();

			for (int i = 0; i < currentPlayers.Count; i++)
			{
				inputSources.Add(currentPlayers[i].inputSource);
			}

			compositeMenuPlayer.SetInputSource(
				new InputSourceMenuAllHumans(inputSources.ToArray()),
				PlayerProfile.PlayerType.Human, false);
		}

		public Coroutine RunCoroutine(IEnumerator coroutine)
		{
			return StartCoroutine(coroutine);
		}

		/// <summary>
		/// If no Game has run Awake yet, a GameDefault is created, and a Game whose Awake runs
		/// after that will not take over as instance.
		/// </summary>
		public static IGame Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameDefault();
				}

				return instance;
			}
		}

		public void Awake()
		{
			// A second Game whose Awake runs while an instance exists does nothing here.
			if (instance == null)
			{
				instance = this;
				// Keeps this object alive across scene loads.
				DontDestroyOnLoad(gameObject);
				Application.targetFrameRate = 120;

				if (!isTest)
				{
					gameObject.GetComponent<SteamManager>().TryInitialize();

					// The stored language is used first, then the Steam language, then English. Only the
					// last fallback is saved.
					int currentLanguage = PlayerPrefs.GetInt(
						"CurrentLanguage",
						(int) Language.None);
					// A stored value of zero or below counts as no language, so the Steam language
					// is tried next.
					if (currentLanguage <= 0)
					{
						currentLanguage =
							(int) Steamworks.SteamMessageRecipient.GetSteamLanguage();
					}

					if (currentLanguage <= 0)
					{
						currentLanguage = (int) Language.English;
						PlayerPrefs.SetInt("CurrentLanguage",
							(int) Language.English);
					}

					TextByLanguage.Initialize("Language/AllText");
					TextByLanguage.ChangeLanguage(currentLanguage);

					messenger = new Messenger();
					monsterScorer = new MonsterScorer();

					// The modulo keeps the UTC file time within int range before the cast.
					Random.SetSeed(
						(int) (System.DateTime.Now.ToFileTimeUtc() % int.MaxValue));
					// Lol. Lmao. Forever void mouse on start...
					UnityEngine.Cursor.visible = false;

					TextPopOutThenFade.Factory.StartPooling();
				}
				else
				{
					// The test path uses English and a messenger only, skipping Steam, the scorer,
					// the random seed, the cursor and pooling.
					TextByLanguage.Initialize("Language/AllText");
					TextByLanguage.ChangeLanguage((int) Language.English);
					messenger = new Messenger();
				}
			}
		}
	}
}
