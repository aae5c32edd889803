using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// A trigger across the track that racers pass; a racer that falls off is put back at the last
	/// one it passed, facing its way, and a computer player heads for its next AI node from there.
	/// </summary>
	public class BobsledRunCheckpoint : MonoBehaviour
	{
		[SerializeField]
		private BobsledRunAINode nextAINode;

		public BobsledRunAINode NextAINode { get { return this.nextAINode; } set { this.nextAINode = value; } }
	}
}
