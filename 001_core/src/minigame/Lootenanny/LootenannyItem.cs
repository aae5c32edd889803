/*
 * A multi-block item that a player takes from the queue, rotates and drops onto the grid, into the
 * trash or back into its queue slot. Initialize maps the spawn's gold value index to a tier, sets
 * the item's value, name and colour from that tier, and slides the item into its queue slot.
 * Rotate and OnPutDown only set flags, and FixedUpdate applies them. CanPutDown asks each block
 * where it sits. PlaceBlocks then commits to the grid, the trash or the queue, in that order of
 * priority. Observers get string alerts on pickup, rotation and each kind of drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using core;
using shared;
using shared.move;
using UnityEngine;
using minigame;

namespace minigame.Lootenanny
{
	[RequireComponent(typeof(BoxCollider))]
	public class LootenannyItem : PickupableBounds, IObservable
	{
		[SerializeField] [Tooltip("Assumes that these are in the same order as blockPositions, with the first one being at [0,0].")]
		private List<LootenannyItemBlock> blocks;

		[SerializeField] [Tooltip("For AI. Describes the item in terms of block positions, including [0,0] as the upper-left block at initial rotation.")]
		private List<Vector2> blockPositions;

		private static readonly Color bronze_c = new Color32(100, 100, 100, 255);
		private static readonly Color silver_c = new Color32(175, 175, 175, 255);
		private static readonly Color gold_c = new Color32(255, 228, 81, 255);

		private int goldValue;
		private string itemName;
		private LootenannyItemCanvas	itemCanvas;
		/// <summary>
		/// Counts the overlapping pickupper proxies, so the info canvas hides only when the last
		/// one leaves.
		/// </summary>
		private int						numProxiesDetectingCollision;
		private Vector2					itemDimensions;
		private bool					canPlace;
		private bool					canDropTrash;
		private bool					canDropQueue;
		/// <summary>
		/// The queue's callback that refills the origin slot. It fires on the first grid placement,
		/// after which it is cleared, and also when the item is trashed.
		/// </summary>
		private Callbacks.VInt			onFirstPlacement;
		private Transform				originalQueuePosition;
		private Coroutine				initialAnimation;
		private bool					hasBeenPlacedOnce;
		private bool					isRotatePending;
		private bool					isPlacePending;
		/// <summary>
		/// Kept by OnPutDown until FixedUpdate passes it to base.OnPutDown.
		/// </summary>
		private Pickupper				placePendingPickupper;

		/// <summary>
		/// A 90-degree turn about z, applied once for each Rotate request.
		/// </summary>
		private static readonly Quaternion rotationQuaternion_c = Quaternion.FromToRotation(Vector3.right, Vector3.up);

		private List<IObserver> myObservers = new List<IObserver>();

		public Vector2[] BlockPositions { get { return blockPositions.ToArray(); } }
		public int originSlotIndex { get; private set; }
		public bool isHeld { get; private set; }
		/// <summary>
		/// eulerAngles.z is in 0..360, so a value of 270 gives 3. CeilToInt absorbs float error
		/// just under a whole angle: 89.99 gives 90, which is 1, and 359.99 gives 360, which wraps to 0.
		/// </summary>
		public int NumTimesRotated { get { return Mathf.CeilToInt(transform.rotation.eulerAngles.z) / 90 % 4; } }
		public int GoldValue { get { return goldValue; } }
		/// <summary>
		/// For example, a value of 450 over 3 blocks gives 150 per block.
		/// </summary>
		public float ValuePerBlock { get { return (float)goldValue / blocks.Count; } }
		public LootenannyItemBlock FirstBlock { get { return blocks[0]; } }

		/// <summary>
		/// The item's last resting pose (queue slot or grid). At game end, a held item that cannot
		/// go down where it is returns here.
		/// </summary>
		private Vector3 pickedUpAtPosition;
		private Quaternion pickedUpAtRotation;

		public void Initialize(LootenannyItemCanvas itemCanvas, int playerIndex, int goldValueIndex, int originSlotIndex, 
			Transform originalPosition, Callbacks.VInt onFirstPlacement)
		{
			// Maps the raw index to a tier from 0 to 5: 0 gives 0, 1–2 give 1, 3–5 give 2, 6–8
			// give 3, 9–10 give 4, and anything higher gives 5. For example, raw 7 gives tier 3.
			int actualGoldValueIndex = goldValueIndex == 0 ? 0 : (goldValueIndex <= 2 ? 1 
				: goldValueIndex <= 5 ? 2 : goldValueIndex <= 8 ? 3 : goldValueIndex <= 10 ? 4 : 5);
			// For example, tier 3 with 3 blocks gives 400 + 3 × 100 = 700.
			goldValue = CalculateValue(actualGoldValueIndex, blocks.Count);
			// Instantiated objects carry "(Clone)" in their name; it is stripped so that "Loot"
			// plus the prefab name forms the noun key in AssignName.
			string itemType = gameObject.name.Replace("(Clone)", string.Empty);
			itemName = AssignName(actualGoldValueIndex, itemType);
			AssignColor(actualGoldValueIndex, blocks);

			this.itemCanvas = itemCanvas;
            // World-space collider size, used by ClampToIntegerPositions to work out the item's
            // extent in cells.
            itemDimensions = GetComponent<BoxCollider>().bounds.size;
			this.originSlotIndex = originSlotIndex;
			originalQueuePosition = originalPosition;
			this.onFirstPlacement = onFirstPlacement;
            // Until the first pickup, the fallback pose is the queue target slot.
            pickedUpAtPosition = originalPosition.position;
            pickedUpAtRotation = originalPosition.rotation;
			// Slides the item from its spawn point to its slot over 0.75 s; the handle is kept so
			// the first pickup can stop the slide.
			initialAnimation = StartCoroutine (Coroutines.LerpPosition (transform, originalQueuePosition.position, true, 0.75f, false, CoroutineLerps.SmoothStep));

            LootenannyController controller = FindObjectOfType<LootenannyController>();
            controller.RegisterForItemSFX(this, playerIndex);
		}

		private void OnSetAsHeldItem()
		{
			UpdateItemCanvasText ();
			itemCanvas.Enable ();
			isHeld = true;
            // Stopping the slide keeps it from pulling the held item back toward the slot.
            StopCoroutine(initialAnimation);
        }

		private void UpdateItemCanvasText()
		{
			// For example, 700 prints as "700G".
			itemCanvas.SetText (itemName, String.Format ("{0:####}G", GoldValue));
		}

		/// <summary>
		/// The base and step grow with block count. One block gives 25 plus 25 per tier, so 25 at
		/// tier 0 and 150 at tier 5. Four or more blocks share the 800 plus 150 per tier rule.
		/// </summary>
		private static int CalculateValue(int goldValueIndex, int numBlocks)
		{
			if (numBlocks <= 1)
			{
				return 25 + (goldValueIndex * 25);
			}
			else if (numBlocks == 2)
			{
				return 200 + (goldValueIndex * 50);
			}
			else if (numBlocks == 3)
			{
				return 400 + (goldValueIndex * 100);
			}
			else
			{
				return 800 + (goldValueIndex * 150);
			}
		}

		/// <summary>
		/// Uses the flags set by the latest CanPutDown. If none is set, nothing happens and the
		/// item stays held.
		/// </summary>
		private void PlaceBlocks()
		{
			if (canPlace)
			{
				// Snaps the item to the cell lattice, so its pose lines up with the cells that the
				// blocks fill.
				ClampToIntegerPositions();
				for (int i = 0; i < blocks.Count; i++)
				{
					blocks[i].Place();
				}
				// The grid cells now draw the blocks' sprites, so the item's own renderers are
				// hidden.
				GetComponent<RendererGroup>().enabled = false;
                if (onFirstPlacement != null)
                {
                    onFirstPlacement(originSlotIndex);
                    onFirstPlacement = null;
                }
				hasBeenPlacedOnce = true;
				// -1 matches no queue slot index, so a placed item can no longer be dropped back
				// into the queue.
				originSlotIndex = -1;
				itemCanvas.Disable ();
                Alert("ItemPlacedInGrid");
                // The grid spot becomes the fallback pose for the end of the game.
                pickedUpAtPosition = transform.position;
                pickedUpAtRotation = transform.rotation;
            }
			else if (canDropTrash)
			{
				if (onFirstPlacement != null)
				{
					onFirstPlacement(originSlotIndex);
				}
				itemCanvas.Disable();
				Destroy(gameObject);
                // Observers are still alerted after Destroy, because Unity only destroys the
                // object at the end of the frame.
                Alert("ItemPlacedInTrash");
            }
			else if (canDropQueue)
			{
				transform.position = originalQueuePosition.position;
				// An item returned to its slot also loses any rotation.
				transform.rotation = Quaternion.identity;
                Alert("ItemPlacedInQueue");
                pickedUpAtPosition = transform.position;
                pickedUpAtRotation = transform.rotation;
            }

			// Holding ends only after a successful drop.
			if (canPlace || canDropTrash || canDropQueue)
			{
				isHeld = false;
			}
		}

		public void Rotate()
		{
			// Only a flag; FixedUpdate applies the turn during the physics step.
			isRotatePending = true;
		}

		public void RemoveAllBlocks()
		{
			for (int i = 0; i < blocks.Count; i++)
			{
				blocks[i].TryRemove();
			}
		}

		public void OnHeldAtGameEnd()
		{
			StartCoroutine(HandleHeldAtGameEnd());
		}

		private IEnumerator HandleHeldAtGameEnd()
		{
			// First tries to drop the item where it is.
			if (CanPutDown())
            {
				PlaceBlocks();
				yield break;
			}
			// Set us in our pick-up-time position and rotation.
			transform.position = pickedUpAtPosition;
			transform.rotation = pickedUpAtRotation;
			// Two frames pass so the trigger callbacks can update which cells, trash or queue slot
			// the blocks are over in the restored pose.
			yield return null;
			yield return null;

			// Now that we're back in our pick-up-time position, see if we can be placed.
			if (CanPutDown())
			{
				PlaceBlocks();
            }
			else
            {
                // Clears any cells that this item's blocks still claim before the item is
                // destroyed.
                RemoveAllBlocks();
				// Means we're at an invalid location, so never became a block at all, so we just destroy it.
				Destroy(gameObject);
			}
		}

		public override void OnPickup(Pickupper pickupper)
		{
			base.OnPickup (pickupper);
            // Frees the grid cells the item held before it is moved.
            RemoveAllBlocks();
			OnSetAsHeldItem ();
            // The item draws itself again while it is held.
            GetComponent<RendererGroup>().enabled = true;
            Alert("ItemPickedUp");
		}

		public override void OnPutDown(Pickupper pickupper)
		{
			// Deferred to FixedUpdate like rotation, so that CanPutDown reads trigger results from
			// the physics step.
			placePendingPickupper = pickupper;
			isPlacePending = true;
		}

		private void ClampToIntegerPositions()
		{
			// Rotates the dimensions to find the extent in cells along each axis. Even extents put
			// the centre on a half coordinate and odd extents on a whole one. For example, with x
			// at 3.3, a width of 2 gives Ceil(3.3) − 0.5 = 3.5 and a width of 1 gives 3.
			Vector2 fullBounds = transform.rotation * itemDimensions;
			int x = Mathf.RoundToInt (Mathf.Abs(fullBounds.x));
			int y = Mathf.RoundToInt (Mathf.Abs(fullBounds.y));
			float transformX = x % 2 == 0 ? Mathf.Ceil(transform.position.x) - 0.5f : Mathf.Round(transform.position.x);
			float transformY = y % 2 == 0 ? Mathf.Ceil(transform.position.y) - 0.5f : Mathf.Round(transform.position.y);
			transform.position = new Vector3 (transformX, transformY, transform.position.z);
		}

		public override bool CanPutDown()
		{
			// The grid needs every block over a free cell, while the trash or the queue needs only
			// one block over it.
			canPlace = true;
			canDropTrash = false;
			canDropQueue = false;
			for (int i = 0; i < blocks.Count; i++)
			{
				canPlace = canPlace && blocks[i].CanPlace;
				canDropTrash = canDropTrash || blocks[i].CanDropInTrash;
				canDropQueue = canDropQueue || blocks[i].CanDropInQueue;
			}
			return canPlace || canDropTrash || canDropQueue;
		}

		public override void HandleCollisionEnter (GameObject other, string args)
        {
			base.HandleCollisionEnter (other, args);

			numProxiesDetectingCollision++;

			if (!hasBeenPlacedOnce)
			{
				Pickupper player = other.GetComponent<Pickupper>();
				// Only an empty-handed pickupper shows this item's info, so a held item's canvas
				// is not overwritten.
				if (player.HeldPickup == null)
				{
					UpdateItemCanvasText ();
					itemCanvas.Enable ();
				}
			}
		}

		public override void HandleCollisionExit (GameObject other, string args)
		{
			base.HandleCollisionExit (other, args);

			numProxiesDetectingCollision--;

			// Hides the canvas only when no proxy is left overlapping.
			if (!hasBeenPlacedOnce && numProxiesDetectingCollision <= 0)
			{
				Pickupper player = other.GetComponent<Pickupper>();
				if (player.HeldPickup == null)
				{
					itemCanvas.Disable ();
				}
			}
		}

		public void FixedUpdate()
		{
			// Rotation wins within a step, so a pending put-down waits for the next FixedUpdate.
			if (isRotatePending)
			{
				isRotatePending = false;
				transform.rotation *= rotationQuaternion_c;
                Alert("ItemRotated");
			}
			else if (isPlacePending)
			{
				isPlacePending = false;
				base.OnPutDown(placePendingPickupper);
				PlaceBlocks ();
				placePendingPickupper = null;
			}
		}

		private static string AssignName(int goldValueIndex, string itemObjectName)
		{
			// Picks one of three adjective keys for each tier bracket: tiers 0–1, 2, 3, 4, and 5
			// or more.
			int randomVal = core.Random.Range (0, 3);
			string prefix = goldValueIndex < 2 ? (randomVal == 0 ? "LootDull" : (randomVal == 1 ? "LootMundane" : "LootDirty"))
						: (goldValueIndex < 3 ? (randomVal == 0 ? "LootAverage" : (randomVal == 1 ? "LootPlain" : "LootUninteresting"))
						: (goldValueIndex < 4 ? (randomVal == 0 ? "LootClean" : (randomVal == 1 ? "LootKeen" : "LootNice"))
						: (goldValueIndex < 5 ? (randomVal == 0 ? "LootShiny" : (randomVal == 1 ? "LootStrong" : "LootPowerful"))
						: (randomVal == 0 ? "LootLegendary" : (randomVal == 1 ? "LootMythical" : "LootGilded")))));
			
			return TextByLanguage.CombineNounAndAdjective ("Loot" + itemObjectName, prefix);
		}

		public static void AssignColor(int goldValueIndex, List<LootenannyItemBlock> blocksOfTheItem)
        {
			if (blocksOfTheItem != null)
			{
				// The tier is looked up on a gradient anchored at bronze 0.5, silver 2.5 and gold
				// from 4.5 upward.
				Color itemColor = ColorMaterialByValues.GetGradientColor(goldValueIndex, new ColorMaterialByValues.MapEntry(0.5, bronze_c), new ColorMaterialByValues.MapEntry(2.5, silver_c), new ColorMaterialByValues.MapEntry(4.5, gold_c), new ColorMaterialByValues.MapEntry(10000, gold_c));

				foreach (LootenannyItemBlock eachBlock in blocksOfTheItem)
				{
					// Setting ItemColor also derives each block's translucent preview colour.
					eachBlock.ItemColor = itemColor;
				}
			}
		}

		public void AddObserver (IObserver observer)
		{
			// A duplicate observer is ignored, so each observer gets one alert per event.
			if (!myObservers.Contains (observer))
			{
				myObservers.Add (observer);
			}
		}

		public void RemoveObserver (IObserver observer)
		{
			myObservers.Remove (observer);
		}

		public void Alert (string message)
		{
			for (int i = 0; i < myObservers.Count; i++)
			{
				myObservers [i].Alert (this, message);
			}
		}
	}
}
