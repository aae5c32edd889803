using System.Collections.Generic;
using core;

namespace board.monster {
	/// <summary>
	/// A board location and the types a monster's goals can meet there, read once from the YAML resource
	/// Board/Locations.
	/// </summary>
	public class LocationData {
		public string Name { get; private set; }
		public List<Types> ProvidedTypes { get; private set; }

		public static LocationData GetLocation(string name) {
			if (locations_s == null) {
				locations_s = new Dictionary<string, LocationData>();
				foreach (var location in YamlHandler.LoadYamlResource<List<LocationData>>(locationsResourcesPath_c)) {
					locations_s.Add(location.Name, location);
				}
			}
			return locations_s[name];
		}

		const string locationsResourcesPath_c = "Board/Locations";
		static Dictionary<string, LocationData> locations_s;
	}
}
