/*
 * Builds a randomized bobsled track from segment prefabs listed in a YAML resource. Initialize
 * loads that list once, later calls do nothing, and it must run before GetCompositeTrackObject.
 * Each build places the start segment, four pieces from the freshly shuffled list and the end
 * segment, each at the previous piece's BobsledRunSegmentEndPoint. The start and middle pieces are
 * randomly mirrored on x, and each piece's background props are thinned. Neighbouring pieces get
 * their AI node chains and checkpoints linked, and every CollisionProxy in the track reports to
 * the given RespawnToCheckpoints.
 */
using player;
using shared;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.BobsledRunGame
{
	public static class BobsledRunTrackBuilder
	{
		#region Track YAML Classes

		/// <summary>
		/// Shapes the YAML is read into; each SegmentAsset is the value handed to
		/// ResourceLoader.Instantiate.
		/// </summary>
		[System.Serializable]
		private class TrackSegmentList
		{
			public TrackSegment StartSegmentAsset { get; private set; }
			public TrackSegment EndSegmentAsset { get; private set; }
			public List<TrackSegment> Segments { get; private set; }
		}

		[System.Serializable]
		private class TrackSegment
		{
			public string Name { get; private set; }
			public string SegmentAsset { get; private set; }
		}

		#endregion

		private static bool hasBeenInitialized = false;

		private const string trackYaml_c = "Minigame/BobsledRunGame/Track";
		private static TrackSegmentList trackSegmentList;
		/// <summary>
		/// The segment list must hold at least this many entries, since the loop indexes it
		/// directly.
		/// </summary>
		private const int numSegmentsPerTrack_c = 4;

		public static void Initialize()
		{
			if (!BobsledRunTrackBuilder.hasBeenInitialized)
			{
				BobsledRunTrackBuilder.trackSegmentList = core.YamlHandler.LoadYamlResource<TrackSegmentList>(trackYaml_c);
				BobsledRunTrackBuilder.hasBeenInitialized = true;
			}
		}

		// Takes the start segment, then (BobsledRunTrackBuilder.numSegmentsPerTrack_c) random track segments and the end segment, and adds them all together.
		public static GameObject[] GetCompositeTrackObject(RespawnToCheckpoints respawnToCheckpoints)
		{
			// Get the start segment
			var parentContainer = new GameObject("TrackContainer");
			var currentTrackObject = ResourceLoader.Instantiate(trackSegmentList.StartSegmentAsset.SegmentAsset, true, parentContainer.transform);
			var segments = new List<GameObject>();
			segments.Add(currentTrackObject);

			SelectBackgroundAssets(currentTrackObject);
			if (core.Random.Bool())
			{
				currentTrackObject.transform.localScale = currentTrackObject.transform.localScale.MultiplyBy(-1, 1, 1);
			}
			// Shuffle reorders the shared static list in place, so the order carries over between
			// builds; taking its first four entries means no segment repeats within one track.
			trackSegmentList.Segments.Shuffle();

			// then get a few random segments
			Transform segmentEndPointTransform = null;
			for (int i = 0; i < numSegmentsPerTrack_c; i++)
			{
				segmentEndPointTransform = currentTrackObject.GetComponentInChildren<BobsledRunSegmentEndPoint>().transform;
				// Spawning at the previous piece's end marker position and rotation chains the
				// pieces end to end.
				var nextTrackObject = ResourceLoader.Instantiate(trackSegmentList.Segments[i].SegmentAsset, true, parentContainer.transform, segmentEndPointTransform.position, segmentEndPointTransform.rotation);
				segments.Add(nextTrackObject);

				if (core.Random.Bool())
				{
					nextTrackObject.transform.localScale = nextTrackObject.transform.localScale.MultiplyBy(-1, 1, 1);

					var boxColliders = nextTrackObject.GetComponentsInChildren<BoxCollider>();
					foreach (var boxCollider in boxColliders)
					{
						boxCollider.size.MultiplyBy(-1, 1, 1);
					}
				}

				// This makes it so that leaving off the last one is harmless
				StitchNodesAndCheckpoints(currentTrackObject, nextTrackObject);

				SelectBackgroundAssets(nextTrackObject);
				currentTrackObject = nextTrackObject;
			}

			// then get the end segment
			segmentEndPointTransform = currentTrackObject.GetComponentInChildren<BobsledRunSegmentEndPoint>().transform;
			var endTrackSegment = ResourceLoader.Instantiate(trackSegmentList.EndSegmentAsset.SegmentAsset, true, parentContainer.transform, segmentEndPointTransform.position, segmentEndPointTransform.rotation);
			StitchNodesAndCheckpoints(segments[segments.Count - 1], endTrackSegment);
			segments.Add(endTrackSegment);

			// Proxies anywhere in the container, start and end pieces included, send their events
			// to respawnToCheckpoints.
			var collisionProxies = parentContainer.GetComponentsInChildren<CollisionProxy>();
			foreach (var collisionProxy in collisionProxies)
			{
				collisionProxy.RegisterHandler(respawnToCheckpoints);
			}

			return segments.ToArray();
		}

		/// <summary>
		/// Links only where the previous piece's chain is open. Its last AI node's next node, as
		/// seen for AI_Easy, and its last checkpoint's next AI node are set to the next piece's
		/// first node only when null, so links already set in a prefab stay.
		/// </summary>
		private static void StitchNodesAndCheckpoints(GameObject previousSegment, GameObject nextSegment)
		{
			// Stitch AI nodes
			var previousSegmentAINodeContainer = previousSegment.GetComponentInChildrenOrThrow<BobsledRunAINodeContainer>();
			var nextSegmentAINodeContainer = nextSegment.GetComponentInChildrenOrThrow<BobsledRunAINodeContainer>();
			if (previousSegmentAINodeContainer.LastNode.GetNextNode(PlayerProfile.PlayerType.AI_Easy) == null)
			{
				previousSegmentAINodeContainer.LastNode.SetNextNode(nextSegmentAINodeContainer.FirstNode);
			}

			// Stitch checkpoints
			var previousSegmentCheckpointContainer = previousSegment.GetComponentInChildrenOrThrow<BobsledRunCheckpointContainer>();
			if (previousSegmentCheckpointContainer.LastCheckpoint.NextAINode == null)
			{
				previousSegmentCheckpointContainer.LastCheckpoint.NextAINode = nextSegmentAINodeContainer.FirstNode;
			}
		}

		private static void SelectBackgroundAssets(GameObject segment)
		{
			var container = segment.GetComponentInChildren<BobsledRunBackgroundContainer>();
			// The count truncates: a fraction of 0.5 with 7 children keeps 3, and the other 4 are
			// deactivated after the shuffle.
			var numKeptChildren = (int)(container.FractionOfAssetsToKeep * container.transform.childCount);
			var children = new List<GameObject>();
			foreach (Transform child in container.transform)
			{
				children.Add(child.gameObject);
			}

			children.Shuffle();

			for (int i = numKeptChildren; i < children.Count; i++)
			{
				children[i].SetActive(false);
			}
		}
	}
}
