/*
 * Gives bobsled players who fall well behind the leader a small top-speed boost. The constructor
 * pairs each player's checkpoint tracker and propel component by list index, then registers a
 * slow-update callback. Each callback finds the furthest checkpoint any player has reached and
 * sets every player's max speed. Dispose unregisters the callback, and the finalizer calls it as
 * well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using shared.move;
using UnityEngine;

namespace minigame.BobsledRunGame
{
    public class BobsledRunRubberBand : IDisposable
    {
        private List<TrackHighestCollidedCheckpoint> checkpointTrackers;
        private List<PropelForward>                  playerPropels;
        private bool                                 hasBeenDisposed;


        public BobsledRunRubberBand(List<BobsledRunPlayer> players)
        {
            // Both lists follow the players' order, so index i in each refers to the same player.
            this.checkpointTrackers = new List<TrackHighestCollidedCheckpoint>(
                players.Select(p => p.gameObject.GetComponentOrThrow<TrackHighestCollidedCheckpoint>()));
            this.playerPropels = new List<PropelForward>(
                players.Select(p => p.gameObject.GetComponentOrThrow<PropelForward>()));

            core.Game.Instance.Updater.RegisterForUpdateSlow(this.OnUpdate);
        }


        ~BobsledRunRubberBand()
        {
            this.Dispose();
        }


        public void Dispose()
        {
            // The flag keeps a Dispose followed by the finalizer from unregistering twice.
            if (this.hasBeenDisposed == false)
            {
                core.Game.Instance.Updater.UnregisterForUpdateSlow(this.OnUpdate);
                this.hasBeenDisposed = true;
            }
        }


        private void OnUpdate(float dt)
        {
            int furthestCheckpointReached =
                this.checkpointTrackers.Select(c => c.HighestCollidedCheckpointIndex).Max();
            for (int i = 0; i < this.playerPropels.Count; i++)
            {
                int diff = furthestCheckpointReached - this.checkpointTrackers[i].HighestCollidedCheckpointIndex;
                // With the leader at checkpoint 7, a player at 4 (diff 3) keeps speed 1, while a
                // player at 3 (diff 4) gets 1.1.
                bool boost = diff > 3;
                this.playerPropels[i].SetMaxSpeed(boost ? 1.1f : 1f);
            }
        }
    }
}
