using shared;
using UnityEngine;

namespace minigame.Dreams
{
	/// <summary>
	/// A nightmare crossing the dream, in the colour of the region it came from. It wakes the player it touches, and
	/// is gone once its lifetime is over, by which time it has crossed the arena.
	/// </summary>
	public class DreamsNightmare : MonoBehaviour
	{
		[SerializeField, Tooltip("Seconds of game time from its appearance to its removal.")]
		private float lifetime = 10f;

		public void Initialize(Color color)
		{
			foreach (var r in GetComponentsInChildren<Renderer>(true))
			{
				var materials = r.materials;
				for (int i = 0; i < materials.Length; i++)
				{
					materials[i] = new Material(materials[i]);
					materials[i].color = color;
				}
				r.materials = materials;
			}
		}

		private void Start()
		{
			StartCoroutine(Coroutines.DoIn(lifetime, () => { Destroy(gameObject); }));
		}
	}
}
