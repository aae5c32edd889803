using core;
using UnityEngine;

namespace shared
{
	/// <summary>
	/// The object a scene starts from. It registers itself with the game as the current scene when it
	/// wakes; a subclass that has its own Awake calls this one.
	/// </summary>
	public class SceneEntryPoint : MonoBehaviour
	{
		protected virtual void Awake()
		{
			Game.Instance.SetAsCurrentScene(this);
		}
	}
}
