using System.Collections.Generic;

using UnityEngine;

namespace board.monster {
	/// <summary>
	/// Decides which of a monster's goals a visit to a location fulfils.
	/// </summary>
	public class MonsterScorer {
		public static void OnNewBoardStart() {
			currentLocationsProvidingTypes_s.Clear();
		}

		// This is called at the end of the cleanup phase
		// Meaning we need to take into account time has passed
		public static void LoadLocationDataForCurrentBoard(SpaceBase[] currentBoardSpaces) {
			// The type-to-locations table is built once per board. Later calls do nothing until
			// OnNewBoardStart clears it.
			if (currentLocationsProvidingTypes_s.Count > 0)
				return;

			for (int i = 0; i < currentBoardSpaces.Length; i++) {
				if (!(currentBoardSpaces[i] is SpaceLocation))
					continue;

				var location = currentBoardSpaces[i] as SpaceLocation;
				for (int j = 0; j < location.locationData.ProvidedTypes.Count; j++) {
					var type = location.locationData.ProvidedTypes[j];
					if (!currentLocationsProvidingTypes_s.ContainsKey(type)) {
						currentLocationsProvidingTypes_s.Add(type, new List<string>());
					}
					// A location that lists the same type twice is added twice.
					currentLocationsProvidingTypes_s[type].Add(location.LocationName);
				}
			}
		}

		/// <summary>
		/// Returns true only if at least one goal was marked.
		/// </summary>
		public bool ScoreForLocation(MonsterInstanceData monster, string locationName) {
			LocationData location = LocationData.GetLocation(locationName);
			return UniqueLocations(monster, location, monster.SharedData.TypesToScore);
		}

		static bool UniqueLocations(MonsterInstanceData monster, LocationData location,
																List<string> monsterTypesAsStrings) {

			// Bail out if already visited
			if (monster.VisitedLocations.Contains(location.Name)) {
				return false;
			}

			//We convert to type because it's easier to work with.
			List<Types> monsterTypes = new List<Types>();
			// Enum.Parse throws if a goal string is not a Types name.
			monsterTypesAsStrings.ForEach(t => monsterTypes.Add((Types)System.Enum.Parse(typeof(Types), t)));

			// Wild handling
			if (monsterTypesAsStrings.Contains("Wild")) {
				for (int i = 0; i < monster.GoalsMet.Count; i++) {
					// Gonna assume that the first occurence of an unfulfilled goal is the only one.
					// The only issue above with doing this is if the player collects two of a type.
					if (!monster.GoalsMet[i]) {
						monster.GoalsMet[i] = true;
						monster.VisitedLocations[i] = location.Name;

						return true;
					}
				}

				return false;
			}

			/// Find indexes of the monster's goals in the given location's types.
			List<int> matches = new List<int>();
			for (int i = 0; i < monsterTypes.Count; i++) {
				var index = location.ProvidedTypes.IndexOf(monsterTypes[i]);
				// Each distinct type is matched at most once per visit, even if the monster has
				// several unmet goals of that type.
				if (index >= 0 && !monster.GoalsMet[i]) {
					// If the goal isn't already met
					bool found = false;
					for (int j = 0; j < matches.Count; j++) {
						found = found || monsterTypes[i] == monsterTypes[matches[j]];
					}

					if (!found) { //There could be multiple matches, but we never need the same type twice.
						matches.Add(i);
					}
				}
			}

			// This is skipped when the table is empty. Otherwise, for each matched type, other
			// unvisited board locations are counted. As soon as one type has fewer left than the
			// goals of that type still open, only that goal is kept.
			if (matches.Count > 1 && currentLocationsProvidingTypes_s.Count > 0) {
				for (int k = 0; k < matches.Count; k++) { // Iterate over matches
					int goalIdx = matches[k];
					Types t = monsterTypes[goalIdx];
					int monsterGoalsOfTypeLeft = monster.HowManyOfTypeLeft(t);

					// The indexer throws if no board location provides this type.
					var availableLocationsOfCurrType = new List<string>(currentLocationsProvidingTypes_s[t]);
					availableLocationsOfCurrType.Remove(location.Name);
					for (int m = 0; m < monster.VisitedLocations.Count; m++) {
						if (!string.IsNullOrEmpty(monster.VisitedLocations[m])) {
							availableLocationsOfCurrType.Remove(monster.VisitedLocations[m]);
						}
					}

					if (availableLocationsOfCurrType.Count >= monsterGoalsOfTypeLeft) {
						continue; //We can clear both goals, no prompting needed.
					}

					matches.Clear();
					matches.Add(goalIdx); //Player must choose between this one.
					break;
				}
			}

			// Mark matches in monster goals list.
			for (int idx = 0; idx < matches.Count; idx++) {
				monster.GoalsMet[matches[idx]] = true;
				// If more than one goal survives, each slot stores the name with a suffix. For
				// example, goals 0 and 2 met at "Pier" both record "Pier<PROMPT>".
				monster.VisitedLocations[matches[idx]] = matches.Count > 1 ? location.Name + "<PROMPT>" : location.Name;
				//Flag using a symbol that will not network-serialize and thus can be used safely for this.
			}

			return matches.Count > 0;
		}

		/// <summary>
		/// This table is static, so every scorer shares it. It maps each type to the names of the
		/// board locations that provide it.
		/// </summary>
		static Dictionary<Types, List<string>> currentLocationsProvidingTypes_s = new Dictionary<Types, List<string>>();
	}
}
