/*
 * Performs an implementer-defined action on a given Unity GameObject.
 */
using UnityEngine;


namespace shared {
	
	public interface IDoOnGameObject {

		void DoOnGameObject(GameObject go);
	}
}
