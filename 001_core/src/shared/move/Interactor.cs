using UnityEngine;

namespace shared.move
{
	/// <summary>
	/// The one that hits or holds an IInteractable.
	/// </summary>
	public class Interactor : MonoBehaviour
	{
	}
}
