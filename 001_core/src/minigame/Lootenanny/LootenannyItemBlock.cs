/*
 * One cell-sized piece of an item. It remembers the grid cell, trash and queue slot it currently
 * overlaps, which those objects set from their trigger handlers, and answers the parent item's
 * placement checks from them. Setting ItemColor also derives the translucent preview colour that
 * grid cells show while the block hovers.
 */
using UnityEngine;

namespace minigame.Lootenanny
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class LootenannyItemBlock : MonoBehaviour 
	{
		public LootenannyItem ParentItem { get { return parentItem; } }

		[SerializeField] private LootenannyItem parentItem;

		public Sprite blockSprite { get; private set; }

		public Color ItemColor
        {
			get { return itemColor; }
			set
			{
				itemColor = value;
				// For example, an opaque colour with alpha 1 gives a preview alpha of 0.6.
				itemColorAlpha = new Color (value.r, value.g, value.b, value.a * 0.6f);

				GetComponent<SpriteRenderer> ().color = value;
			}
		}

		private Color itemColor;

		public Color ItemColorAlpha { get { return itemColorAlpha; } }

		private Color itemColorAlpha;

		public LootenannyGridSpace CurrentlyOverSpace {
			get; set;
		}

		public LootenannyTrash CurrentlyOverTrash {
			get; set;
		}

		public LootenannyQueue CurrentlyOverQueue {
			get; set;
		}

		public void Awake()
		{
			// The sprite is cached at Awake for grid cells to copy when the block is placed.
			blockSprite = GetComponent<SpriteRenderer> ().sprite;
        }

        public void OnDestroy()
        {
            // Lowers the trash's overlap count so its lid can close.
            if (CurrentlyOverTrash != null)
            {
                CurrentlyOverTrash.ReportDestroyedBlock();
            }
        }

        public bool CanPlace
		{
			get { return CurrentlyOverSpace != null && !CurrentlyOverSpace.hasBlock; }
		}

		public bool CanDropInTrash
		{
			get { return CurrentlyOverTrash != null; }
		}

		public bool CanDropInQueue
		{
			get { return CurrentlyOverQueue != null; }
		}

		public bool IsCurrentlyHeld()
		{
			return parentItem.isHeld;
		}

		public void Place()
		{
			// Only called after CanPlace was true for every block, so CurrentlyOverSpace is set
			// and empty.
			CurrentlyOverSpace.PlaceBlock (this);
		}

		public void TryRemove()
		{
			if (CurrentlyOverSpace != null)
			{
				CurrentlyOverSpace.RemoveCurrentBlockUnlessOther (this);
				// Forgets the cell even when that cell kept another item's block.
				CurrentlyOverSpace = null;
			}
		}
    }
}
