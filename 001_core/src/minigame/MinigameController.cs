using System.Collections.Generic;
using System.Linq;
using core;
using player;
using shared;
using UnityEngine;

namespace minigame
{
	/// <summary>
	/// The entry point of a minigame's scene. When the scene wakes it sets the game up for the current players
	/// (Initialize, then SetInputSourcesOnSceneEnter); the subclass runs its intro and calls StartMinigame; from
	/// Initialize on, OnUpdate runs every frame on the game's Updater, and gameLifetime counts the game time since the
	/// game started. FinishMinigame ends it: the AIs and the players are told, the rankings follow after a pause, and
	/// the scene is left once they have been shown.
	/// </summary>
	public abstract class MinigameController : SceneEntryPoint
	{
		[SerializeField]
		protected Canvas mainCanvas;
		[SerializeField, Tooltip("Seconds from the end of the game to the rankings.")]
		private float secondsBeforeRankings = 2f;
		[SerializeField, Tooltip("Seconds the rankings are shown before the scene is left.")]
		private float secondsOfRankings = 5f;

		protected float gameLifetime;
		protected bool hasGameStarted;
		protected minigame.common.AutoLog autolog;
		private IList<PlayerProfile> currentPlayers;
		private bool hasGameFinished;

		protected override void Awake()
		{
			base.Awake();
			Initialize(Game.Instance.CurrentPlayers);
			SetInputSourcesOnSceneEnter(Game.Instance.CurrentPlayers);
		}

		/// <summary>
		/// Creates the players' objects; a subclass calls this first.
		/// </summary>
		protected virtual void Initialize(IList<PlayerProfile> currentPlayers)
		{
			this.currentPlayers = currentPlayers;
			Game.Instance.Updater.RegisterForUpdate(OnUpdate);
		}

		/// <summary>
		/// Gives the computer players the AIs of this minigame, once the players exist.
		/// </summary>
		protected abstract void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles);

		protected abstract void DoIntro();

		protected virtual void StartMinigame()
		{
			foreach (var state in MinigameStateListeners())
			{
				state.OnMinigameStart();
			}
		}

		protected virtual void OnUpdate(float dt)
		{
			if (hasGameStarted && !hasGameFinished)
			{
				gameLifetime += dt;
			}
		}

		/// <summary>
		/// Ends the game; it is over from the first call on.
		/// </summary>
		protected void FinishMinigame()
		{
			if (hasGameFinished)
			{
				return;
			}
			hasGameFinished = true;

			foreach (var state in MinigameStateListeners())
			{
				state.OnMinigameEnd();
			}
			AlertPlayersOfMinigameEnd();
			StartCoroutine(Coroutines.DoCoroutineSequence(Coroutines.DoIn(secondsBeforeRankings, DetermineRankings),
				Coroutines.DoIn(secondsOfRankings, TransitionOutOfScene)));
		}

		protected abstract void AlertPlayersOfMinigameEnd();

		/// <summary>
		/// Ranks the players, and declares the winners.
		/// </summary>
		protected abstract void DetermineRankings();

		/// <summary>
		/// rankings holds each player's rank, by player index: those ranked 0 win, the others lose.
		/// </summary>
		protected void DeclareWinners(List<int> rankings)
		{
			for (int i = 0; i < rankings.Count; i++)
			{
				if (rankings[i] == 0)
				{
					OnPlayerWin(i);
				}
				else
				{
					OnPlayerLose(i);
				}
			}
		}

		protected abstract void OnPlayerWin(int playerIndex);

		protected abstract void OnPlayerLose(int playerIndex);

		protected void ShowInstructions(string gifName, string nameKey, MinigameInstructionDisplayer.GifDisplayType gifDisplayType,
			bool isSkippable, string instructionsKey1, string instructionsKey2, Callbacks.Void onDone)
		{
			new MinigameInstructionDisplayer(mainCanvas.transform, gifName, nameKey, gifDisplayType, isSkippable,
				instructionsKey1, instructionsKey2, onDone);
		}

		/// <summary>
		/// Leaves the minigame: it stops updating, and the computer players let go of its AIs.
		/// </summary>
		protected virtual void TransitionOutOfScene()
		{
			Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
			foreach (var player in currentPlayers)
			{
				if (player.inputSourceType != PlayerProfile.PlayerType.Human)
				{
					player.SetInputSource(null, player.inputSourceType);
				}
			}
		}

		private void OnDestroy()
		{
			Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
		}

		private List<IWantMinigameState> MinigameStateListeners()
		{
			return currentPlayers.Select(player => player.inputSource).OfType<IWantMinigameState>().ToList();
		}
	}
}
