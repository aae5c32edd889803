using core;
using UnityEngine;
using UnityEngine.UI;

namespace minigame
{
	/// <summary>
	/// Shows a minigame's instructions on its canvas: the game's name, and one or two animations of play (the gif
	/// named, from Resources under Minigame/Instructions; with Double, the gif's "1" and "2"), each with its
	/// instruction text. They stay for displaySeconds of game time, or until a human presses A if they are
	/// skippable; then they are taken down and onDone is called.
	/// </summary>
	public class MinigameInstructionDisplayer
	{
		public enum GifDisplayType
		{
			Single,
			Double
		}

		private const float displaySeconds = 6f;
		private readonly GameObject panel;
		private readonly bool isSkippable;
		private readonly Callbacks.Void onDone;
		private float timeShown;

		public MinigameInstructionDisplayer(Transform canvas, string gifName, string nameKey, GifDisplayType gifDisplayType,
			bool isSkippable, string instructionsKey1, string instructionsKey2, Callbacks.Void onDone)
		{
			this.isSkippable = isSkippable;
			this.onDone = onDone;
			panel = new GameObject("Instructions");
			panel.transform.SetParent(canvas, false);
			AddText("Name", nameKey);
			if (gifDisplayType == GifDisplayType.Single)
			{
				AddGif(gifName, instructionsKey1);
			}
			else
			{
				AddGif(gifName + "1", instructionsKey1);
				AddGif(gifName + "2", instructionsKey2);
			}
			Game.Instance.Updater.RegisterForUpdate(OnUpdate);
		}

		private void AddGif(string gifName, string instructionsKey)
		{
			var gif = new GameObject(gifName).AddComponent<RawImage>();
			gif.transform.SetParent(panel.transform, false);
			gif.texture = shared.ResourceLoader.Get<Texture>("Minigame/Instructions/" + gifName, false);
			AddText(gifName + " instructions", instructionsKey);
		}

		private void AddText(string name, string key)
		{
			var text = new GameObject(name).AddComponent<Text>();
			text.transform.SetParent(panel.transform, false);
			text.text = TextByLanguage.Get(key);
		}

		private void OnUpdate(float dt)
		{
			timeShown += dt;
			if (timeShown >= displaySeconds || isSkippable && Game.Instance.MenuPlayer.inputSource.IsAButtonHit())
			{
				Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
				Object.Destroy(panel);
				onDone();
			}
		}
	}
}
