using core;
using UnityEngine;
using UnityEngine.UI;

namespace minigame
{
	/// <summary>
	/// Shows "Ready" on the canvas for a second of game time, then "Go!", calling onGo as it does; the text goes half a
	/// second later.
	/// </summary>
	public class ReadyGoDisplayer
	{
		private const float readySeconds = 1f, goSeconds = 0.5f;
		private readonly Callbacks.Void onGo;
		private readonly Text text;
		private float timeShown;

		public ReadyGoDisplayer(Callbacks.Void onGo, RectTransform parent)
		{
			this.onGo = onGo;
			text = new GameObject("ReadyGo").AddComponent<Text>();
			text.transform.SetParent(parent, false);
			text.text = TextByLanguage.Get("Minigame_ready");
			Game.Instance.Updater.RegisterForUpdate(OnUpdate);
		}

		private void OnUpdate(float dt)
		{
			bool wasReady = timeShown < readySeconds;
			timeShown += dt;
			if (wasReady && timeShown >= readySeconds)
			{
				text.text = TextByLanguage.Get("Minigame_go");
				onGo();
			}
			if (timeShown >= readySeconds + goSeconds)
			{
				Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
				Object.Destroy(text.gameObject);
			}
		}
	}
}
