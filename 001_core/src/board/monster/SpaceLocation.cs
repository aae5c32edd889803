using UnityEngine;

namespace board.monster {
	/// <summary>
	/// A board space that is a location, named in the scene.
	/// </summary>
	public class SpaceLocation : SpaceBase {
		[SerializeField] string locationName;

		public string LocationName => locationName;
		public LocationData locationData => LocationData.GetLocation(locationName);
	}
}
