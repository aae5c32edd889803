/*
 * Lays out a queue of prefabs in a chain along one axis, adding one object on any update where the
 * newest object's bounds don't contain the parent's position. OnUpdate makes that check and
 * records each successful Spawn as the newest object. Spawn takes the next prefab, clones it
 * through the base class, and places it behind the previous one along the negative axis. The
 * spawner stays registered for updates until Dispose.
 */
using System;
using System.Collections.Generic;
using shared;
using shared.objectWith;
using UnityEngine;

namespace core
{
    public class AdjacentObjectQueueSpawner : ObjectSpawnerBase
    {
        public AdjacentObjectQueueSpawner(Queue<GameObject> baseObjects, Transform spawnedObjectParent
            , bool shouldLoopQueue, Vector3 axis, IDoOnGameObject doOnSpawnedObject) :
            base(null, spawnedObjectParent, doOnSpawnedObject)
        {
            this.baseObjects = baseObjects;
            this.shouldLoopQueue = shouldLoopQueue;
            // Normalized once here, so offsets in Spawn depend only on the direction given.
            this.axis = axis.normalized;

            Game.Instance.Updater.RegisterForUpdate(OnUpdate);
        }

        ~AdjacentObjectQueueSpawner()
        {
            Dispose();
        }

        public override void Dispose()
        {
            // The flag stops a second Dispose, such as the one from the finalizer, from
            // unregistering again.
            if (!hasBeenDisposed)
            {
                Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
                
                hasBeenDisposed = true;
            }
        }

        private void OnUpdate(float dt)
        {
            if (mostRecentlySpawnedObject != null)
            {
                // While the parent's position is inside the newest object's bounds, nothing
                // spawns; once it is outside, one object is added per update.
                if (mostRecentlySpawnedObject.gameObject.GetBoundsOrThrow().Contains(spawnedObjectParent.position))
                {
                    return;
                }
            }

            var spawnedObject = Spawn();
            // Spawn returns null when the queue is empty or spawning is disabled, so the newest
            // object stays unchanged.
            if (spawnedObject != null)
            {
                mostRecentlySpawnedObject = spawnedObject.transform;
            }
        }

        protected override GameObject Spawn()
        {
            GameObject _baseObject = null;
            GameObject spawnedObject = null;
            Vector3 newPosition = spawnedObjectParent.transform.position;

            // Take the next object, if there are any left to spawn.
            if (baseObjects.Count > 0)
            { 
                _baseObject = baseObjects.Dequeue();
                // Re-enqueueing makes the queue cycle endlessly; without looping it drains, and
                // later calls return null.
                if (shouldLoopQueue)
                 {
                     baseObjects.Enqueue(_baseObject); 
                 }
            }

            // Check for a null reference first.
            if (_baseObject == null)
            {
                return null; 
            }

            // The base class clones baseObject, which is null from the constructor, so it must be
            // set before base.Spawn.
            baseObject = _baseObject;
            spawnedObject = base.Spawn();
            if (spawnedObject == null)
            {
                return null;
            }

            if (mostRecentlySpawnedObject != null)
            {
                // We need to translate the new object along the axis, based on bounds.
                var mostRecentBounds = mostRecentlySpawnedObject.gameObject.GetBoundsOrThrow();
                var newObjBounds = spawnedObject.GetBoundsOrThrow();
                // With axis (1,0,0) and extents (2,1,1) and (1,1,1), offset becomes (3,0,0), so
                // the new centre sits 3 units back along x.
                var offset = mostRecentBounds.extents + newObjBounds.extents;
                offset.Scale(axis);
                newPosition = mostRecentlySpawnedObject.transform.position - offset;
            }
            
            spawnedObject.transform.position = newPosition;
            
            return spawnedObject;
        }
        
        /// <summary>
        /// Set to true if we should enqueue the old stuff.
        /// </summary>
        private bool shouldLoopQueue;

        /// <summary>
        /// Most recently spawned object.
        /// </summary>
        private Transform mostRecentlySpawnedObject;
        
        /// <summary>
        /// Axis to space items as they spawn.
        /// </summary>
        private Vector3 axis;
        
        /// <summary>
        /// Object prefabs to be spawned.
        /// </summary>
        private Queue<GameObject> baseObjects;

        private bool hasBeenDisposed;
    }
}
