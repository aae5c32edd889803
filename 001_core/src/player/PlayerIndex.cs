using UnityEngine;

namespace player
{
	/// <summary>
	/// Marks an object as belonging to a player; a spawner sets the index on what it spawns.
	/// </summary>
	public class PlayerIndex : MonoBehaviour, IHavePlayerIndex
	{
		public int playerIndex { get; set; }
	}
}
