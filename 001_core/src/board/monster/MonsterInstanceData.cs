/*
 * Holds the per-instance state of one monster: its name, current happiness and, for each goal,
 * whether it is met and which location met it. Both GoalsMet and VisitedLocations run parallel to
 * SharedData.TypesToScore, so index i of either list refers to goal i. An instance built from
 * MonsterData copies its starting values from it. An instance made with the parameterless
 * constructor finds its MonsterData later through DataName. Clone and RevertToClone take a copy of
 * the state and restore it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace board.monster {
	public class MonsterInstanceData {
		[System.Serializable]
		public struct IconTuple {
			public string Name { get; set; }
			public string IconResourcesPath { get; set; }

			public IconTuple(string name, string path) {
				Name = name;
				IconResourcesPath = path;
			}
		}
		
		MonsterData sharedData;

		public MonsterInstanceData() {}
		public MonsterInstanceData(MonsterData sharedData) {
			this.sharedData = sharedData;

			// Name and current happiness
			Name = sharedData.Name;
			CurrentHappiness = sharedData.BaseHappiness;
			// Sizes both lists to the goal count with default entries, so three goals give [false,
			// false, false] and three null locations.
			GoalsMet = new List<bool>(new bool[this.sharedData.TypesToScore.Count]);
			VisitedLocations = new List<string>(new string[this.sharedData.TypesToScore.Count]);
			IconResourcesSuffix = string.Empty;
			// When core.Random.Bool() returns true, the name changes while the shared data stays
			// the same; DataName maps the name back so lookups still succeed.
			if(Name.Equals("Avocowboy") && core.Random.Bool()) {
				Name = "Avocowgirl";
			}
			else if (Name.Equals("Violion") && core.Random.Bool()) {
				// Only the icon path changes here, since IconResourcesPath appends this suffix.
				IconResourcesSuffix = "Male";
			}
			

		}
		public string Name { get; private set; }

		// This exists so we can save male/female monsters that use the same base data
		[YamlDotNet.Serialization.YamlIgnore]
		public string DataName => Name.Equals("Avocowgirl") ? "Avocowboy" : Name;
		public int CurrentHappiness { get; private set; }
		public List<bool> GoalsMet { get; private set; }
		public List<string> VisitedLocations { get; private set; }
		public string IconResourcesSuffix { get; private set; }

		/// <summary>
		/// With a suffix of "Male", this returns the shared icon path followed by "Male"; with an
		/// empty suffix it returns the shared path unchanged.
		/// </summary>
		public string IconResourcesPath() {
			return SharedData.IconResourcesPath + IconResourcesSuffix;
		}
		[YamlDotNet.Serialization.YamlIgnore]
		public MonsterData SharedData {
			get {
				// Resolves the shared data on first use when the instance was built without it,
				// looking it up by DataName rather than Name.
				if (sharedData == null) {
					sharedData = MonsterData.GetMonster(DataName);
				}
				return sharedData;
			}
		}
		[YamlDotNet.Serialization.YamlIgnore]
		public bool HaveGoalsAllBeenMet
		{
			get
			{
				// An empty goal list counts as not all met.
				if (GoalsMet.Count == 0)
				{
					return false;
				}

				foreach (bool isMet in GoalsMet)
				{
					if (!isMet)
						return false;
				}
				return true;
			}
		}
		[YamlDotNet.Serialization.YamlIgnore]
		public IconTuple NameAndPath => new IconTuple(DataName, IconResourcesPath());

		public void DrainHappiness() {
			CurrentHappiness--;
		}

		public MonsterInstanceData Clone() {
			// The constructor rolls the random name and suffix again, so those values are
			// overwritten next, and the lists are cleared and refilled so the clone does not share
			// them.
			MonsterInstanceData clone = new MonsterInstanceData(SharedData);
			clone.Name = Name;
			clone.IconResourcesSuffix = IconResourcesSuffix;
			clone.CurrentHappiness = CurrentHappiness;
			clone.GoalsMet.Clear();
			for (int i = 0; i < GoalsMet.Count; i++) {
				clone.GoalsMet.Add(GoalsMet[i]);
			}

			clone.VisitedLocations.Clear();
			for (int i = 0; i < VisitedLocations.Count; i++) {
				clone.VisitedLocations.Add(VisitedLocations[i]);
			}

			return clone;
		}

		/// <summary>
		/// Refills the existing lists in place, so any code holding references to them sees the
		/// restored values.
		/// </summary>
		public void RevertToClone(MonsterInstanceData clone) {
			Name = clone.Name;
			CurrentHappiness = clone.CurrentHappiness;
			GoalsMet.Clear();
			for (int i = 0; i < clone.GoalsMet.Count; i++) {
				GoalsMet.Add(clone.GoalsMet[i]);
			}

			VisitedLocations.Clear();
			for (int i = 0; i < clone.VisitedLocations.Count; i++) {
				VisitedLocations.Add(clone.VisitedLocations[i]);
			}
		}
		
		/// <summary>
		/// Expects at least two goals; with exactly two, blue is fully transparent black.
		/// </summary>
		public void GetColorsForGoals(out Color32 red, out Color32 green, out Color32 blue) {
			red = Type.GetBGColor(SharedData.TypesToScore[0]);
			green = Type.GetBGColor(SharedData.TypesToScore[1]);
			blue = SharedData.TypesToScore.Count > 2 ? 
																	Type.GetBGColor(SharedData.TypesToScore[2]) :
																	new Color32(0, 0, 0, 0);
		}
		
		/// <summary>Counts how many of the monster's goals are of a type, and the goal has not been met yet.</summary>
		public int HowManyOfTypeLeft(Types type) {
			// Compares the stored goal strings with the enum name. For example, goals
			// ["Fire","Water","Fire"] with GoalsMet [true,false,false] give 1 for Fire.
			int count = 0;
			for (int i = 0; i < SharedData.TypesToScore.Count; i++) {
				if (SharedData.TypesToScore[i] == type.ToString() && !GoalsMet[i])
					count++;
			}

			return count;
		}
	}
}
