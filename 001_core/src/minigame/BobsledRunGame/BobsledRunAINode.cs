using player;
using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// A point of the line that computer players steer along. Harder players may take a tighter line
	/// where a node has one; a segment's last node is left open for the track builder to link on.
	/// </summary>
	public class BobsledRunAINode : MonoBehaviour
	{
		[SerializeField]
		private BobsledRunAINode nextNode;
		[SerializeField, Tooltip("Optional: where medium and hard computer players go next instead.")]
		private BobsledRunAINode nextNodeForHarderPlayers;

		public BobsledRunAINode GetNextNode(PlayerProfile.PlayerType playerType)
		{
			if (playerType >= PlayerProfile.PlayerType.AI_Medium && this.nextNodeForHarderPlayers != null)
			{
				return this.nextNodeForHarderPlayers;
			}

			return this.nextNode;
		}

		public void SetNextNode(BobsledRunAINode nextNode)
		{
			this.nextNode = nextNode;
		}
	}
}
