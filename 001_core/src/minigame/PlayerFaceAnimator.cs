using UnityEngine;

namespace minigame
{
	/// <summary>
	/// The face of a player's character model. Initialize starts the face's animator at a random
	/// point, so that the faces of the players do not blink together.
	/// </summary>
	public class PlayerFaceAnimator : MonoBehaviour
	{
		public void Initialize()
		{
			this.GetComponent<Animator>().Play(0, 0, core.Random.Range(0f, 1f));
		}
	}
}
