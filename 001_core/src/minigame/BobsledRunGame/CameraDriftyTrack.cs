using System.Collections.Generic;
using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// On a player's camera: it follows the track the sled took, a few frames behind, from the
	/// offset above and behind the sled, looking along the sled's way. After a fall it holds still
	/// until it is told to capture new positions again.
	/// </summary>
	public class CameraDriftyTrack : MonoBehaviour
	{
		[SerializeField]
		private Transform target;
		[SerializeField, Tooltip("Where the camera sits, in the target's space.")]
		private Vector3 offset = new Vector3(0f, 3f, -8f);
		[SerializeField, Tooltip("How many frames the camera trails the target by.")]
		private int framesBehind = 10;
		private Queue<KeyValuePair<Vector3, Quaternion>> poses = new Queue<KeyValuePair<Vector3, Quaternion>>();

		public bool ShouldNotCaptureNewPositions { private get; set; }

		/// <summary>
		/// The camera stays where it is rather than follow the sled down.
		/// </summary>
		public void OnPlayerHitKillPlane()
		{
			this.ShouldNotCaptureNewPositions = true;
			this.poses.Clear();
		}

		public void LateUpdate()
		{
			if (this.ShouldNotCaptureNewPositions)
			{
				return;
			}

			this.poses.Enqueue(new KeyValuePair<Vector3, Quaternion>(this.target.TransformPoint(this.offset), this.target.rotation));
			while (this.poses.Count > this.framesBehind)
			{
				var pose = this.poses.Dequeue();
				this.transform.position = pose.Key;
				this.transform.rotation = pose.Value;
			}
		}
	}
}
