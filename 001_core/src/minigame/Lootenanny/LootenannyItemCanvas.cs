using UnityEngine;
using UnityEngine.UI;

namespace minigame.Lootenanny
{
	/// <summary>
	/// The label of a player's item: a name and a value, shown while enabled.
	/// </summary>
	public class LootenannyItemCanvas : MonoBehaviour
	{
		[SerializeField] private Text nameText;
		[SerializeField] private Text valueText;

		public void Enable()
		{
			gameObject.SetActive(true);
		}

		public void Disable()
		{
			gameObject.SetActive(false);
		}

		public void SetText(string name, string value)
		{
			nameText.text = name;
			valueText.text = value;
		}
	}
}
