using UnityEngine;

namespace minigame
{
	/// <summary>
	/// Shows the renderers under its object while it is enabled, and hides them while it is not.
	/// </summary>
	public class RendererGroup : MonoBehaviour
	{
		private void OnEnable()
		{
			SetRenderersEnabled(true);
		}

		private void OnDisable()
		{
			SetRenderersEnabled(false);
		}

		private void SetRenderersEnabled(bool isEnabled)
		{
			foreach (Renderer each in GetComponentsInChildren<Renderer>())
			{
				each.enabled = isEnabled;
			}
		}
	}
}
