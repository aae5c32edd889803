using System.Collections.Generic;
using UnityEngine;

namespace shared {
	/// <summary>
	/// Loads assets from Resources, keeping the ones asked to be cached, and clones game objects.
	/// </summary>
	public static class ResourceLoader {
		static Dictionary<string, Object> cache_s = new Dictionary<string, Object>();

		/// <summary>
		/// Null if there is no asset of that type at the path.
		/// </summary>
		public static T Get<T>(string resourcesPath, bool shouldCache) where T : Object {
			Object cached;
			if (cache_s.TryGetValue(resourcesPath, out cached) && cached is T) {
				return (T)cached;
			}
			T asset = Resources.Load<T>(resourcesPath);
			if (shouldCache && asset != null) {
				cache_s[resourcesPath] = asset;
			}
			return asset;
		}

		/// <summary>
		/// doOnClone runs on the clone before it is returned, so before a caller activates it.
		/// </summary>
		public static GameObject Clone(GameObject original, Transform parent, bool instantiateInWorldSpace,
			IDoOnGameObject doOnClone = null) {
			GameObject clone = Object.Instantiate(original, parent, instantiateInWorldSpace);
			if (doOnClone != null) {
				doOnClone.DoOnGameObject(clone);
			}
			return clone;
		}

		public static GameObject Instantiate(string resourcesPath, bool shouldCache, Transform parent) {
			return Clone(Get<GameObject>(resourcesPath, shouldCache), parent, false);
		}

		public static GameObject Instantiate(string resourcesPath, bool shouldCache, Transform parent,
			Vector3 position, Quaternion rotation) {
			GameObject clone = Instantiate(resourcesPath, shouldCache, parent);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}
	}
}
