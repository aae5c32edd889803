using UnityEngine;

namespace shared
{
	/// <summary>
	/// The Game object's scene changer. The game's scenes are engine assets that are not here, so it
	/// holds nothing yet.
	/// </summary>
	public class SceneChanger : MonoBehaviour
	{
	}
}
