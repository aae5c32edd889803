using System.Collections.Generic;
using System.Linq;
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
				locations_s = YamlHandler.LoadYamlResource<List<LocationData>>(locationsResourcesPath_c).ToDictionary(location => location.Name);
			}
			return locations_s[name];
		}

		const string locationsResourcesPath_c = "Board/Locations";
		static Dictionary<string, LocationData> locations_s;
	}
}
