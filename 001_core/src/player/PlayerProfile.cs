using System;
using core;
using core.command;
using input;
using UnityEngine;

namespace player
{
	/// <summary>
	/// One player of the game: its Rewired player, the input source that controls it (a human's
	/// controllers or a computer player) and the character it plays. While it has an input source, the
	/// source's B presses and horizontal axis are passed every frame to the commands added to
	/// OnBButtonHit and OnHorizontalInput, pause or not (pausable commands skip themselves).
	/// </summary>
	public class PlayerProfile : IDisposable
	{
		public enum PlayerType
		{
			Human,
			AI_Easy,
			AI_Medium,
			AI_Hard
		}

		public readonly Rewired.Player rewiredPlayer;

		public IInputSource inputSource { get; private set; }

		public PlayerType inputSourceType { get; private set; }

		public int PlayerIndex { get; private set; }

		public CommandStack OnBButtonHit { get; private set; }

		/// <summary>
		/// Executed with one argument, the horizontal input of the frame.
		/// </summary>
		public CommandStack<float> OnHorizontalInput { get; private set; }

		private CharacterData characterData;
		private bool isRegisteredForUpdate;

		public PlayerProfile(int playerIndex)
			: this(playerIndex, Rewired.ReInput.players.GetPlayer(playerIndex))
		{
		}

		private PlayerProfile(int playerIndex, Rewired.Player rewiredPlayer)
		{
			PlayerIndex = playerIndex;
			this.rewiredPlayer = rewiredPlayer;
			OnBButtonHit = new CommandStack();
			OnHorizontalInput = new CommandStack<float>();
		}

		/// <summary>
		/// A player on Rewired's system player, which no seat owns: the menu and backup players.
		/// </summary>
		public static PlayerProfile CreateSystemPlayer()
		{
			return new PlayerProfile(RewiredConsts.Player.System, Rewired.ReInput.players.GetSystemPlayer());
		}

		/// <summary>
		/// The seat's character; who controls it is set with SetInputSource.
		/// </summary>
		public void Initialize(PlayerData playerData, CharacterData characterData)
		{
			this.characterData = characterData;
		}

		public Color GetPrimaryColor()
		{
			return characterData.GetPrimaryColor();
		}

		/// <summary>
		/// A null source leaves the player without input, as a computer player is until a minigame gives
		/// it its AI.
		/// </summary>
		public void SetInputSource(IInputSource newInputSource, PlayerType type, bool shouldDisposeOld = true)
		{
			if (shouldDisposeOld)
			{
				DisposeInput();
			}

			inputSource = newInputSource;
			inputSourceType = type;
			if (inputSource != null && !isRegisteredForUpdate)
			{
				Game.Instance.Updater.RegisterForUpdateNoPause(OnUpdate);
				isRegisteredForUpdate = true;
			}
		}

		public void DisposeInput()
		{
			if (inputSource != null)
			{
				inputSource.Dispose();
				inputSource = null;
			}
		}

		/// <summary>
		/// Called when a controller came or went. Human input is read from the Rewired player every
		/// frame, so the new set of controllers already counts and nothing here needs rebuilding.
		/// </summary>
		public void OnForceInputChange()
		{
		}

		/// <summary>
		/// Puts the map in place of the map of the same category on the controller it was made for.
		/// </summary>
		public void RemapControls(Rewired.ControllerMap map)
		{
			Rewired.Controller controller = map.controllerType == Rewired.ControllerType.Keyboard
				? (Rewired.Controller) rewiredPlayer.controllers.Keyboard
				: Rewired.ReInput.controllers.GetJoystick(map.controllerId);
			rewiredPlayer.controllers.maps.AddMap(controller, map);
		}

		public void Dispose()
		{
			DisposeInput();
			if (isRegisteredForUpdate)
			{
				Game.Instance.Updater.UnregisterForUpdateNoPause(OnUpdate);
				isRegisteredForUpdate = false;
			}
		}

		private void OnUpdate(float dt)
		{
			if (inputSource == null)
			{
				return;
			}

			if (inputSource.IsBButtonHit())
			{
				OnBButtonHit.Execute();
			}

			OnHorizontalInput.Execute(inputSource.GetHorizontalInput());
		}
	}
}
