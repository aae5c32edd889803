using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// Marks a collider as ground that a player can stand or slide on.
	/// </summary>
	public class GroundTag : MonoBehaviour
	{
	}
}
