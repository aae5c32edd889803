using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// Holds a segment's AI nodes as its children, in the order they are driven.
	/// </summary>
	public class BobsledRunAINodeContainer : MonoBehaviour
	{
		public BobsledRunAINode FirstNode { get { return this.GetComponentsInChildren<BobsledRunAINode>()[0]; } }

		public BobsledRunAINode LastNode
		{
			get
			{
				var nodes = this.GetComponentsInChildren<BobsledRunAINode>();
				return nodes[nodes.Length - 1];
			}
		}
	}
}
