using System;
using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// On a racer: the furthest checkpoint it has passed, numbered in track order from 0 (-1 before
	/// the first).
	/// </summary>
	public class TrackHighestCollidedCheckpoint : MonoBehaviour
	{
		public int HighestCollidedCheckpointIndex { get; private set; } = -1;

		public BobsledRunCheckpoint HighestCollidedCheckpoint { get; private set; }

		public void OnTriggerEnter(Collider other)
		{
			var checkpoint = other.GetComponent<BobsledRunCheckpoint>();
			if (checkpoint == null)
			{
				return;
			}

			// The track's segments lie in order under one container, and each segment's checkpoints
			// in order under it.
			var track = checkpoint.transform;
			while (track.parent != null)
			{
				track = track.parent;
			}

			var index = Array.IndexOf(track.GetComponentsInChildren<BobsledRunCheckpoint>(), checkpoint);
			if (index > this.HighestCollidedCheckpointIndex)
			{
				this.HighestCollidedCheckpointIndex = index;
				this.HighestCollidedCheckpoint = checkpoint;
			}
		}
	}
}
