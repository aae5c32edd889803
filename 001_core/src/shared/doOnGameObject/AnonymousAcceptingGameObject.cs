using System;
using UnityEngine;

namespace shared.doOnGameObject
{
	/// <summary>
	/// Does what the given action does to the game object.
	/// </summary>
	public class AnonymousAcceptingGameObject : IDoOnGameObject
	{
		private readonly Action<GameObject> action;

		public AnonymousAcceptingGameObject(Action<GameObject> action)
		{
			this.action = action;
		}

		public void DoOnGameObject(GameObject go)
		{
			action(go);
		}
	}
}
