using UnityEngine;

namespace shared.objectWith
{
	/// <summary>
	/// An int set on an object, such as the rarity of a loot item.
	/// </summary>
	public class Int : MonoBehaviour
	{
		[SerializeField]
		private int value;

		public int Value { get { return value; } }
	}
}
