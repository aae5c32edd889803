using UnityEngine;

namespace shared.doOnGameObject
{
	/// <summary>
	/// Puts the game object at a random offset between min and max from its parent, in world units and axes: a caller
	/// that wants the offset along a turned parent's own axes unturns the parent while this runs.
	/// </summary>
	public class RandomizePosition : IDoOnGameObject
	{
		private readonly Vector3 min, max;

		public RandomizePosition(Vector3 min, Vector3 max)
		{
			this.min = min;
			this.max = max;
		}

		public void DoOnGameObject(GameObject go)
		{
			var parent = go.transform.parent;
			go.transform.position = (parent == null ? Vector3.zero : parent.position) + core.Random.RangeVector(min, max);
		}
	}
}
