using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// Holds a segment's background props as its children; the track builder keeps this fraction of
	/// them, chosen at random.
	/// </summary>
	public class BobsledRunBackgroundContainer : MonoBehaviour
	{
		[SerializeField]
		private float fractionOfAssetsToKeep = 1f;

		public float FractionOfAssetsToKeep { get { return this.fractionOfAssetsToKeep; } }
	}
}
