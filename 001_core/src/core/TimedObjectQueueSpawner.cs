using System.Collections.Generic;
using shared;
using UnityEngine;

namespace core
{
	// Spawns objects at regular intervals from a Queue of objects that can loop back to the top.
	public class TimedObjectQueueSpawner : TimedObjectSpawner
	{
		public TimedObjectQueueSpawner(Queue<GameObject> prefabsToSpawn, Transform spawnedObjectParent,
			IDoOnGameObject doOnSpawnedObject, float spawnPeriod, float spawnFudge, bool shouldLoopQueue,
			bool shouldSpawnImmediately)
			: base(null, spawnedObjectParent, doOnSpawnedObject, spawnPeriod, spawnFudge,
				true, shouldSpawnImmediately)
		{
            // We always loop after spawning, because devs should not need to reset this guy after being done spawning.
            if (prefabsToSpawn.Count == 0)
			{
				// An empty queue is rejected up front. The base constructor has already registered for
				// updates, so this unregisters first.
				Dispose();
				throw new System.ArgumentException("Expected at least one prefab in the queue for TimedObjectQueueSpawner.");
			}
			this.prefabsToSpawn = prefabsToSpawn;
			this.shouldLoopQueue = shouldLoopQueue;
		}

		protected override GameObject Spawn()
		{
			GameObject prefab = null;
			// With shouldLoopQueue false, each prefab spawns once. After that the timer still
			// ticks, but Spawn returns null.
			if (prefabsToSpawn.Count > 0)
			{
				prefab = prefabsToSpawn.Dequeue();
				if (shouldLoopQueue)
				{
					prefabsToSpawn.Enqueue(prefab);
				}
			}

			if (prefab != null)
			{
				baseObject = prefab;
				return base.Spawn();
			}

			return null;
		}
		
		private Queue<GameObject> prefabsToSpawn;
		
		//Set to true if we should enqueue the old stuff.
		private bool shouldLoopQueue;
	}
}
