/*
 * Spawns one object each time a registered input command fires, unless spawning is disabled or the
 * game is paused. The constructor hands a pausable command to the caller's register delegate and
 * keeps the unregister delegate, so Dispose can remove that same command. Each spawned object is
 * activated and given this spawner's player index.
 */
using core.command;
using shared;
using shared.objectWith;
using player;
using UnityEngine;

namespace core
{
	public class InputObjectSpawner : ObjectSpawnerBase, IHavePlayerIndex
	{
		public delegate void RegisterForInput(ICommand commandToRegister);
		private delegate void DoOnInput();
		
		public int playerIndex { get; private set; }

		public InputObjectSpawner(RegisterForInput howToRegister, RegisterForInput howToUnregister,
			GameObject baseObject, Transform spawnedObjectParent, IDoOnGameObject doOnSpawnedObject, int playerIndex,
			string chanceFilePath = null)
			: base (baseObject, spawnedObjectParent, doOnSpawnedObject, chanceFilePath)
		{
			// The pausable command does nothing while Time.IsPaused() is true, so input during a
			// pause spawns nothing.
			spawnOnInputCommand = new ExecuteCommandPausable(OnInput);
			howToRegister(spawnOnInputCommand);
			this.howToUnregister = howToUnregister;

			this.playerIndex = playerIndex;
		}
		
		~InputObjectSpawner()
		{
			Dispose();
		}

		public override void Dispose()
		{
            if (!hasBeenDisposed)
            {
                howToUnregister(spawnOnInputCommand);

                hasBeenDisposed = true;
            }
		}
		
		private void OnInput()
		{
			// base.Spawn returns null when spawning is disabled, and this Spawn would then
			// dereference it.
			if (canSpawn)
			{
				Spawn();
			}
		}

		protected override GameObject Spawn()
		{
			var spawnedObject = base.Spawn();
			spawnedObject.SetActive(true);
			// Only objects that have a PlayerIndex component are given this spawner's index.
			if (spawnedObject.GetComponent<PlayerIndex>() != null)
			{
				spawnedObject.GetComponent<PlayerIndex>().playerIndex = playerIndex;
			}

			return spawnedObject;
		}

		/// <summary>The function that will be called when input is received.</summary>
		private ICommand spawnOnInputCommand;
		/// <summary>How InputObjectSpawner should unregister its OnInput function.</summary>
		private RegisterForInput howToUnregister;
		/// <summary>True if the spawner has been removed.</summary>
		private bool hasBeenDisposed;
	}
}
