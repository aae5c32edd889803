using audio;
using player;
using shared.initialize;
using UnityEngine;

namespace minigame
{
	/// <summary>
	/// A player's object in a minigame: set up for its player, it takes input between EnableInput and
	/// DisableInput (by default the game's start and end), and it reacts to winning or losing with its
	/// character's animation and voice.
	/// </summary>
	public abstract class MinigamePlayer : MonoBehaviour, IHavePlayerIndex, IInitializeWithPlayerProfile
	{
		protected PlayerProfile playerProfile;
		protected Animator characterAnimator;
		[SerializeField, Tooltip("The character's voice; its \"Voice Index\" parameter picks the line (PlayerVoiceIndex).")]
		protected AudioPlayer sfxCharacterVoice;
		[SerializeField, Tooltip("How long a delayed win voice waits.")]
		private float voiceDelay = 1f;

		public int playerIndex { get { return this.playerProfile.PlayerIndex; } }

		public void Initialize(PlayerProfile playerProfile)
		{
			this.playerProfile = playerProfile;
		}

		protected abstract void EnableInput();

		public abstract void DisableInput();

		public virtual void OnGameStart()
		{
			this.EnableInput();
		}

		public virtual void OnGameEnd()
		{
			this.DisableInput();
		}

		public virtual void OnGameWin(bool shouldVoiceBeDelayed)
		{
			this.React("IsVictorious", PlayerVoiceIndex.WinMG, shouldVoiceBeDelayed ? this.voiceDelay : 0f);
		}

		public virtual void OnGameLose()
		{
			this.React("IsDefeated", PlayerVoiceIndex.LoseMG, 0f);
		}

		private void React(string trigger, PlayerVoiceIndex voice, float delay)
		{
			if (this.characterAnimator != null)
			{
				this.characterAnimator.SetTrigger(trigger);
			}

			if (this.sfxCharacterVoice != null)
			{
				this.sfxCharacterVoice.SetParameter("Voice Index", (float)voice);
				this.StartCoroutine(this.PlayVoiceIn(delay));
			}
		}

		private System.Collections.IEnumerator PlayVoiceIn(float delay)
		{
			yield return new WaitForSeconds(delay);
			this.sfxCharacterVoice.Play(0f);
		}
	}
}
