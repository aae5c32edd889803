using UnityEngine;

namespace board.monster {
	/// <summary>
	/// A space of the board.
	/// </summary>
	public class SpaceBase : MonoBehaviour {
	}
}
