using UnityEngine;

namespace shared.doOnGameObject
{
	/// <summary>
	/// Does each of the given things to the game object, in order.
	/// </summary>
	public class DoOnGameObjectComposer : IDoOnGameObject
	{
		private readonly IDoOnGameObject[] things;

		public DoOnGameObjectComposer(IDoOnGameObject[] things)
		{
			this.things = things;
		}

		public void DoOnGameObject(GameObject go)
		{
			foreach (var thing in things)
			{
				thing.DoOnGameObject(go);
			}
		}
	}
}
