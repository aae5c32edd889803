using shared;
using time;
using UnityEngine;

namespace core
{
	// Spawns objects at regular intervals, with some variation by spawnFudge.
	public class TimedObjectSpawner : ObjectSpawnerBase
	{
		public TimedObjectSpawner(GameObject baseObject, Transform spawnedObjectParent,
			IDoOnGameObject doOnSpawnedObject, float spawnPeriod, float spawnFudge, bool shouldLoop, 
			bool shouldSpawnImmediately, string chanceFilePath = null)
			: base(baseObject, spawnedObjectParent, doOnSpawnedObject, chanceFilePath)
		{
			this.spawnPeriod = spawnPeriod;
			this.spawnFudge = spawnFudge;

			this.shouldLoop = shouldLoop;
			// Starting at 0 spawns on the first update with a positive time step, because the
			// check is strictly below zero.
			this.timeUntilSpawn = shouldSpawnImmediately ? 0f : this.spawnPeriod;

			Game.Instance.Updater.RegisterForUpdate(OnUpdate);
		}

		/// <summary>
		/// This overload takes the spawn callbacks, but no chance file.
		/// </summary>
		public TimedObjectSpawner(GameObject baseObject, Transform spawnedObjectParent,
			IDoOnGameObject doOnSpawnedObject, float spawnPeriod, float spawnFudge, bool shouldLoop,
			bool shouldSpawnImmediately, Callbacks.Void beforeSpawn, Callbacks.Void afterSpawn)
			: base(baseObject, spawnedObjectParent, doOnSpawnedObject)
		{
			this.spawnPeriod = spawnPeriod;
			this.spawnFudge = spawnFudge;
			
			this.shouldLoop = shouldLoop;
			this.timeUntilSpawn = shouldSpawnImmediately ? 0f : this.spawnPeriod;
			
			this.beforeSpawn = beforeSpawn;
			this.afterSpawn = afterSpawn;
			Game.Instance.Updater.RegisterForUpdate(OnUpdate);
		}

		/// <summary>
		/// This overload spawns at once, or else waits the period first, with the fudge applied to that
		/// first wait too if fudgeBeforeSpawningNotAfter.
		/// </summary>
		public TimedObjectSpawner(GameObject baseObject, Transform spawnedObjectParent,
			IDoOnGameObject doOnSpawnedObject, float spawnPeriod, float spawnFudge,
			bool doImmediatelySpawnInsteadOfStartBelow, bool fudgeBeforeSpawningNotAfter,
			Callbacks.Void onStartSpawnCallback, Callbacks.Void onSpawnCallback, bool shouldLoop = true)
			: this(baseObject, spawnedObjectParent, doOnSpawnedObject, spawnPeriod, spawnFudge, shouldLoop,
				doImmediatelySpawnInsteadOfStartBelow, onStartSpawnCallback, onSpawnCallback)
		{
			if (!doImmediatelySpawnInsteadOfStartBelow && fudgeBeforeSpawningNotAfter)
			{
				this.timeUntilSpawn = 0f;
				RefreshTimer();
			}
		}

		/// <summary>Once the time reaches this, spawn a new object.</summary>
		public float spawnPeriod { get; set; }
		/// <summary>This variance is added or substracted from the time until the next spawn.</summary>
		public float spawnFudge { get; set; }

		~TimedObjectSpawner()
		{
			Dispose();
		}
		
		public override void Dispose()
		{
            if (!hasBeenDisposed)
            {
                Game.Instance.Updater.UnregisterForUpdate(OnUpdate);

                hasBeenDisposed = true;
            }
		}
		
		private void OnUpdate(float t)
		{
			// A one-shot spawner stops after its first spawn. hasSpawned also stays set if
			// shouldLoop is later turned off.
			if (!shouldLoop && hasSpawned)
			{
				return;	//don't need to keep spawning something
			}

			timeUntilSpawn -= t;
			// Only one spawn per update. Leftover negative time carries forward to make up for it
			// on later updates.
			if (timeUntilSpawn < 0f)
			{
				beforeSpawn?.Invoke();
				Spawn();
				afterSpawn?.Invoke();

				if (shouldLoop)	//persist this
				{
					// Adding rather than resetting keeps any overshoot. Example: timer -0.1,
					// period 2, fudge 0.5 gives a next spawn in 1.4 to 2.4.
					RefreshTimer();
				}
				hasSpawned = true; //still store this in case a user changes shouldLoop
			}
		}

		public void RefreshTimer()
		{
			// If fudge is at least the period, the interval can be zero or negative, giving a
			// spawn on every update.
			timeUntilSpawn += spawnPeriod + (spawnFudge != 0f ? Random.Range(-spawnFudge, spawnFudge) : 0f);
		}

		public void DepleteTimer()
		{
			// The next update with a positive step spawns. hasSpawned is not cleared, so a
			// one-shot spawner stays done.
			timeUntilSpawn = 0f;
		}

		/// <summary>Total time until spawning (for each element in the queue, if it's spawning a TimedObjectQueue).</summary>
		private float timeUntilSpawn;
		/// <summary>False if it should only spawn once.</summary>
		private bool shouldLoop;
		/// <summary>True if this has already spawned.</summary>
		private bool hasSpawned;

		private Callbacks.Void beforeSpawn;
		private Callbacks.Void afterSpawn;

		private bool hasBeenDisposed;
	}
}
