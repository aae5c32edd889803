/*
 * Holds a prefab, a parent and a clone callback for subclasses, which decide when Spawn runs. A
 * non-empty chance file sets up a random selector of resource keys. Spawning can be switched off
 * and on.
 */
using core.random;
using shared;
using UnityEngine;

namespace core
{
	//base class for object spawners
	public abstract class ObjectSpawnerBase : System.IDisposable
	{
		protected GameObject baseObject;
		protected Transform spawnedObjectParent;
		protected IDoOnGameObject doOnSpawnedObject;
		protected RandomSelector<string> probabilisticSelector;
		protected bool canSpawn = true;

		protected ObjectSpawnerBase(GameObject baseObject, Transform spawnedObjectParent
			, IDoOnGameObject doOnSpawnedObject, string chanceFilePath = null)
		{
			this.baseObject = baseObject;
			this.spawnedObjectParent = spawnedObjectParent;
			this.doOnSpawnedObject = doOnSpawnedObject;
			if (!string.IsNullOrEmpty(chanceFilePath))
			{
				probabilisticSelector = RandomSelectorFromYaml.CreateRandomSelectorFromYaml<string>(chanceFilePath);
			}
		}

		public abstract void Dispose();

		public void ShouldEnableSpawning(bool shouldEnable)
		{
			canSpawn = shouldEnable;
		}

		protected virtual GameObject Spawn()
		{
			// When spawning is disabled, the result is null rather than an object.
			if (!canSpawn)
			{
				return null;
			}
			if (probabilisticSelector != null)
			{
				// When a selector exists, it replaces any baseObject a subclass set just before
				// this call.
				baseObject = ResourceLoader.Get<GameObject>(probabilisticSelector.Select(), true);
			}
			GameObject spawnedObject = ResourceLoader.Clone(baseObject, spawnedObjectParent, false, doOnSpawnedObject);
			spawnedObject.SetActive(true);

			return spawnedObject;
		}
	}
}
