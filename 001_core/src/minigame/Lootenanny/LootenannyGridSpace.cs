/*
 * A grid cell that previews a held item block hovering over it and records the block actually
 * placed in it. The trigger callbacks mark a hovering block with this cell as its
 * CurrentlyOverSpace. While the block hovers, the cell is tinted with the block's translucent
 * colour if the cell is empty, or red if it is occupied. On exit the cell goes back to the placed
 * block's look, or is cleared. PlaceBlock and RemoveCurrentBlock own the real occupancy, which
 * hasBlock reports.
 */
using System;
using System.Collections.Generic;
using core;
using UnityEngine;

namespace minigame.Lootenanny
{
	public class LootenannyGridSpace : MonoBehaviour 
	{
        private const string itemCollisionCubeName_c = "CollisionCube_Item";

		[Serializable] public class ListOf
		{
			public List<LootenannyGridSpace> gridSpaces = new List<LootenannyGridSpace>();
        }

		[SerializeField] private SpriteRenderer spriteRenderer;

		public LootenannyItemBlock CurrentPlacedBlock { get { return currentPlacedBlock; } }

		private LootenannyItemBlock currentPlacedBlock;

		/// <summary>
		/// LootenannyItemBlock.CanPlace checks this, so only an empty cell accepts a block.
		/// </summary>
		public bool hasBlock { get { return currentPlacedBlock != null; } }

		public void OnTriggerExit(Collider other)
		{
			LootenannyItemBlock otherBlock = other.gameObject.GetComponent<LootenannyItemBlock>();

			if (otherBlock != null)
			{
				// On exit the preview is replaced by the placed block's own sprite, rotation and
				// colour, or cleared to no sprite and white if the cell is empty.
				spriteRenderer.sprite = currentPlacedBlock != null ? currentPlacedBlock.blockSprite : null;

				transform.rotation = currentPlacedBlock != null ? currentPlacedBlock.transform.rotation : Quaternion.identity;

				otherBlock.CurrentlyOverSpace = null;

				spriteRenderer.color = currentPlacedBlock != null ? currentPlacedBlock.ItemColor : Color.white;
			}
		}

		public void OnTriggerEnter(Collider other)
		{
			UpdateForOverBlock (other);
		}

		public void OnTriggerStay(Collider other)
		{
			UpdateForOverBlock (other);
		}

		private void UpdateForOverBlock(Collider other)
		{
			LootenannyItemBlock otherBlock = other.gameObject.GetComponent<LootenannyItemBlock>();

			// Only blocks of an item that is being held show a preview; blocks of placed items are
			// ignored.
			if (otherBlock != null && otherBlock.IsCurrentlyHeld()) 
			{
				otherBlock.CurrentlyOverSpace = this;

				if (currentPlacedBlock == null) 
				{
					spriteRenderer.sprite = other.GetComponent<SpriteRenderer>().sprite;

					transform.rotation = other.transform.rotation;

					spriteRenderer.color = otherBlock.ItemColorAlpha;
                }
				else
				{
					// The cell keeps the placed block's sprite, and the red tint shows that the
					// hovering block cannot go here.
					spriteRenderer.color = Color.red; 
				}
			}
		}

		public void PlaceBlock(LootenannyItemBlock blockToPlace)
		{
			currentPlacedBlock = blockToPlace;

			transform.rotation = blockToPlace.transform.rotation;

			spriteRenderer.sprite = blockToPlace.blockSprite;

			spriteRenderer.color = currentPlacedBlock.ItemColor;
        }

		public LootenannyItem RemoveCurrentBlock()
		{
			// Only the sprite is cleared here; callers get the parent item so they can score it.
			LootenannyItem toReturn = currentPlacedBlock != null ? currentPlacedBlock.ParentItem : null;

			currentPlacedBlock = null;

			spriteRenderer.sprite = null;

			return toReturn;
        }

		public void RemoveCurrentBlockUnlessOther(LootenannyItemBlock block)
		{
			// The cell is cleared only if it holds this exact block or nothing, so a block from
			// another item stays. The next line then restores that block's colour or white, which
			// undoes any red hover tint.
			if (currentPlacedBlock == block || currentPlacedBlock == null) 
			{
				RemoveCurrentBlock ();
            }

			spriteRenderer.color = currentPlacedBlock != null ? currentPlacedBlock.ItemColor : Color.white;
		}
	}
}
