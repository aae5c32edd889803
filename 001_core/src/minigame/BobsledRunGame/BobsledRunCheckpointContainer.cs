using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// Holds a segment's checkpoints as its children, in the order they are passed.
	/// </summary>
	public class BobsledRunCheckpointContainer : MonoBehaviour
	{
		public BobsledRunCheckpoint LastCheckpoint
		{
			get
			{
				var checkpoints = this.GetComponentsInChildren<BobsledRunCheckpoint>();
				return checkpoints[checkpoints.Length - 1];
			}
		}
	}
}
