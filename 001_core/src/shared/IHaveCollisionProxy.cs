/*
 * Receives forwarded collision enter and exit events with the other object and a string argument.
 */
using UnityEngine;


namespace shared {
	public interface IHaveCollisionProxy {

		void HandleCollisionEnter(GameObject other, string args);

		void HandleCollisionExit(GameObject other, string args);
	}
}
