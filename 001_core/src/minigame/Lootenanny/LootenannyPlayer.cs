/*
 * Ties one player's cursor, movement, item queue and grid together. Initialize must run first. It
 * fills the queue with prefabs, sets up the cursor and movement, observes the cursor to drive the
 * hand animation, builds the rotate command, and then spawns the first items. Enabling and
 * disabling input adds and removes the rotate command on the B button for both the intro and the
 * game. At game end the held item is resolved, and AnimateScore then empties the filled cells,
 * pops each item's value once and reports the total through a callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using core;
using core.command;
using player;
using player.init;
using shared;
using shared.initialize;
using shared.move;
using ui;
using audio;
using minigame;

namespace minigame.Lootenanny
{
	public class LootenannyPlayer : MinigamePlayer, core.IObserver
	{
		public delegate void DoWithScore(int score, int playerIndex);

		[SerializeField] private LootenannyItemCanvas itemStatsCanvas;

		[SerializeField] [Tooltip("The blocks of this player's grid, in order of row and then column. Assumed to be full and rectangular.")]
		private List<LootenannyGridSpace.ListOf> grid;

		public List<List<LootenannyGridSpace>> Grid
        {
			get
            {
				// Builds a new outer list on each call; the inner lists are the serialized ones.
				return grid.Select(g => g.gridSpaces).ToList();
            }
        }

		[SerializeField] [Tooltip("The cursor object representing the player's hand.")]
		private Pickupper cursor;

		[SerializeField] [Tooltip("The directional movement component for the cursor.")]
		private Movement2D movementComponent;

		[SerializeField] private Vector2 cursorInitialPosition;

		[SerializeField] [Tooltip("The item queue object for this player.")]
		private LootenannyQueue itemQueue;

		[SerializeField] [Tooltip("Played for each item during the score count animations.")]
		private AudioPlayer countSfxPlayer;

		private ExecuteCommand rotateBlockCommand;
		private PlayerHandAnimator handAnimator;

		public LootenannyItem HeldItemCurrent
		{
			get { return cursor.HeldPickup as LootenannyItem; }
		}

        [SerializeField]
        [Tooltip("This gets repositioned for the intro sequence so that SFX emit from origin. Unused otherwise.")]
        private Transform audioPlayerContainer;

        public void Initialize(PlayerProfile playerProfile, IList<GameObject> itemPrefabsToSpawn)
        {
            Initialize(playerProfile);
			itemQueue.Initialize(new Queue<GameObject>(itemPrefabsToSpawn), itemStatsCanvas, playerIndex);
			cursor.Initialize(playerProfile);
			// Uses the profile stored by the base Initialize call above.
			cursor.gameObject.GetComponentInChildren<IInitializeWithPlayerProfile>().Initialize (this.playerProfile);
			handAnimator = cursor.gameObject.GetComponentInChildren<PlayerHandAnimator>();
			cursor.AddObserver(this);
			// Rotation goes through a pausable command; RotateHeldItem only flags the item.
			rotateBlockCommand = new ExecuteCommandPausable(RotateHeldItem);
			movementComponent.Initialize (playerProfile);
			// Runs last, once the queue has its prefabs, canvas and player index.
			itemQueue.SpawnInitialItems();
        }

	    public void OnDestroy()
	    {
	        // Takes the rotate command off the profile's B button handlers.
	        DisableInput();
	    }

		public override void OnGameStart()
		{
			EnableInput ();
		}

		public override void OnGameEnd()
        {
            DisableInput();
			cursor.GetComponentInChildren<Canvas>().gameObject.SetActive (false);
            if (HeldItemCurrent != null)
            {
                // The held item tries to drop where it is, then at its last resting pose, and is
                // destroyed otherwise.
                HeldItemCurrent.OnHeldAtGameEnd();
            }
            itemStatsCanvas.Disable ();
        }

		public void OnIntroStart()
        {
			EnableInput();
			audioPlayerContainer.position = Vector3.zero;
		}

		public void OnIntroEnd()
        {
	        DisableInput();
			audioPlayerContainer.localPosition = Vector3.zero;
		}

		protected override void EnableInput()
        {
			cursor.EnableMovement();
			playerProfile.OnBButtonHit.Add(rotateBlockCommand);
			movementComponent.EnableMovement();
        }

		public override void DisableInput()
        {
			cursor.DisableMovement();
			playerProfile.OnBButtonHit.Remove(rotateBlockCommand);
			movementComponent.DisableMovement();
        }

        private void RotateHeldItem()
        {
			if (HeldItemCurrent == null)
			{
				return;
			}
			HeldItemCurrent.Rotate();
        }

		public IEnumerator AnimateScore(DoWithScore doWithScore)
        {
            int accumulatedScore = 0;

            itemStatsCanvas.SetText("Total", "0G");
            itemStatsCanvas.Enable();

            // Where is evaluated lazily as the loop runs, and RemoveAllBlocks clears the item's
            // other cells. Those cells then fail hasBlock and are skipped, so a three-block item
            // is scored once, not three times.
            IEnumerable<LootenannyGridSpace> filledSpaces = GetComponentsInChildren<LootenannyGridSpace>().Where(space => space.hasBlock);
            foreach (LootenannyGridSpace space in filledSpaces)
            {
                LootenannyItem item = space.RemoveCurrentBlock();
                if (item != null)
                {
                    item.RemoveAllBlocks();
                    TextPopOutThenFade scorePopOutText = TextPopOutThenFade.Factory.Create(space.transform, new Vector3(0, 0, -0.01f), Vector3.zero, 0.7f, item.GoldValue.ToString());
                    scorePopOutText.transform.rotation = Quaternion.identity;

                    accumulatedScore += item.GoldValue;

                    itemStatsCanvas.SetText("Total", accumulatedScore + "G");
                    // Restarts the count sound for each scored item.
                    countSfxPlayer.Stop(isImmediate: true, fadeOutTime: 0.4f);
                    countSfxPlayer.Play();

                    // Items are paced 0.4 s apart, with a further 1 s before the total is
                    // reported.
                    yield return new WaitForSeconds(0.4f);
                }
            }

            yield return new WaitForSeconds(1f);

            doWithScore(accumulatedScore, this.playerIndex);
        }

		public void Alert(IObservable sender, string msg)
		{
			// Only cursor messages drive the hand animation; any other sender is ignored.
			if (sender.Equals(cursor))
			{
				if (msg.Equals("OnPickUp"))
				{
					handAnimator.SetState(PlayerHandAnimator.AnimationState.IsHolding);
				}
				else if (msg.Equals("OnPutDown"))
				{
					handAnimator.SetState(PlayerHandAnimator.AnimationState.CanGrab);
				}
				else if (msg.Equals("OnOverPickuppable"))
				{
					handAnimator.SetState(PlayerHandAnimator.AnimationState.CanGrab);
				}
				else if (msg.Equals("OnNotOverPickuppable"))
				{
					handAnimator.SetState(PlayerHandAnimator.AnimationState.Idle);
				}
			}
		}
	}
}
