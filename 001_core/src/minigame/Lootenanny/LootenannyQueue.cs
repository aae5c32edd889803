/*
 * Manages one player's item queue slots. Prefabs are cloned in order at a spawn point, and each
 * item's Initialize slides it to the matching target slot. Every item carries
 * OnFormerlyQueuedItemPutDown, so when it first lands on the grid or is trashed, its slot is
 * emptied and refilled until no prefabs remain. Child collision proxies report blocks, and a block
 * counts as over the queue only at the slot its item came from.
 */
using core;
using shared;
using shared.objectWith;
using System.Collections.Generic;
using UnityEngine;

namespace minigame.Lootenanny
{
	public class LootenannyQueue : MonoBehaviour, IHaveCollisionProxy
	{
		[SerializeField]
		[Tooltip ("The initial positions for newly spawned items.")]
		private List<Transform> spawnPositions;

		[SerializeField]
		[Tooltip ("The positions at which those items should end up. Should be ordered the same as spawnPositions.")]
		private List<Transform> targetItemPositions;

		private int playerIndex;
		private Queue<GameObject> cloneBaseObjects;
		private LootenannyItem[] currentlyQueuedItems;
		private LootenannyItemCanvas canvasForPlayerItemInfo;

		public LootenannyItem[] CurrentlyQueuedItems
        {
			get
            {
				// Returns a copy, so callers cannot change the internal slot array.
				var toReturn = new LootenannyItem[currentlyQueuedItems.Length];
				currentlyQueuedItems.CopyTo(toReturn, 0);
				return toReturn;
            }
        }

		public void Initialize(Queue<GameObject> cloneBaseObjects, LootenannyItemCanvas playerItemCanvas, int playerIndex)
		{
			// A mismatch or an empty list is only logged; initialization carries on.
			if (spawnPositions.Count != targetItemPositions.Count || spawnPositions.Count == 0)
			{
				core.Logger.Error ("LootenannyQueue is being Initialized with invalid spawn/target positions.");
			}

			this.cloneBaseObjects = cloneBaseObjects;
			currentlyQueuedItems = new LootenannyItem[3];
			canvasForPlayerItemInfo = playerItemCanvas;
			this.playerIndex = playerIndex;
			// The slots' proxies, each with its slot index as args, report the blocks over them.
			foreach (CollisionProxy slotProxy in GetComponentsInChildren<CollisionProxy>())
			{
				slotProxy.RegisterHandler(this);
			}
		}

		public void SpawnInitialItems()
        {
			for (int i = 0; i < spawnPositions.Count; i++)
			{
				SpawnNextItem(spawnPositions[i].position, i);
			}
		}

		public void HandleCollisionEnter(GameObject other, string args)
		{
			// Each proxy's args string is its slot index.
			int originIndex = int.Parse (args);
			LootenannyItemBlock colBlock = other.GetComponent<LootenannyItemBlock> ();
			// Placed items have an origin slot of -1, so they never match a slot.
			if (colBlock.ParentItem.originSlotIndex == originIndex)
			{
				colBlock.CurrentlyOverQueue = this;
			}
		}

		public void HandleCollisionExit(GameObject other, string args)
		{
			int originIndex = int.Parse (args);
			LootenannyItemBlock colBlock = other.GetComponent<LootenannyItemBlock> ();
			if (colBlock.ParentItem.originSlotIndex == originIndex)
			{
				colBlock.CurrentlyOverQueue = null;
			}
		}

		private void OnFormerlyQueuedItemPutDown(int slotIndex)
		{
			currentlyQueuedItems [slotIndex] = null;
			SpawnNextItem (spawnPositions [slotIndex].position, slotIndex);
		}

		private void SpawnNextItem(Vector3 spawnPosition, int slotIndex)
		{
			// With no prefabs left, the slot stays empty.
			if (cloneBaseObjects.Count == 0)
			{
				return;
			}
			// Dequeuing means each prefab is spawned once.
			GameObject cloneObj = ResourceLoader.Clone (cloneBaseObjects.Dequeue (), transform, false);
			cloneObj.SetActive (true);
			cloneObj.transform.position = spawnPosition;
			LootenannyItem cloneItem = cloneObj.GetComponentOrThrow<LootenannyItem> ();
			// The raw gold index comes from the prefab's Int component; the item maps it to a
			// tier.
			int goldValueIndex = cloneObj.GetComponent<Int> ().Value;
			cloneItem.Initialize (canvasForPlayerItemInfo, playerIndex, goldValueIndex, slotIndex, targetItemPositions [slotIndex], OnFormerlyQueuedItemPutDown);
			currentlyQueuedItems [slotIndex] = cloneItem;
		}
	}
}
