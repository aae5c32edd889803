/*
 * A trash bin that marks overlapping blocks as over it and keeps its lid animation open while any
 * block overlaps. The count rises on enter and falls on exit or when a block over the bin is
 * destroyed, and the lid closes once the count reaches zero or lower.
 */
using shared;
using UnityEngine;

namespace minigame.Lootenanny
{
	public class LootenannyTrash : CollisionBehaviour
	{
		[SerializeField] private Animator myAnimator;

		private int overlappingItemBlockCount;

		[SerializeField]
		[Tooltip("For some reason, seemingly randomly a human player trashing an item won't disable their item canvas, so this should handle it.")]
		private LootenannyItemCanvas itemCanvas;

		protected override void HandleCollisionEnter(GameObject other)
		{
			LootenannyItemBlock colBlock = other.GetComponent<LootenannyItemBlock> ();
			if (colBlock != null)
			{
				colBlock.CurrentlyOverTrash = this;
				overlappingItemBlockCount++;
				myAnimator.SetBool ("IsOpen", true);
			}
		}

		protected override void HandleCollisionExit(GameObject other)
		{
			LootenannyItemBlock colBlock = other.GetComponent<LootenannyItemBlock> ();
            if (colBlock != null)
            {
                colBlock.CurrentlyOverTrash = null;
                ReportBlockLeft();
            }
		}

        public void ReportDestroyedBlock()
        {
            // A destroyed block also hides the item canvas before the count drops.
            itemCanvas.Disable();
            ReportBlockLeft();
        }

        public void ReportBlockLeft()
        {
            // Pre-decrement; the lid closes at zero, and also if the count ever goes below zero.
            if(--overlappingItemBlockCount <= 0)
            {
                myAnimator.SetBool("IsOpen", false);
            }
        }
	}
}
