using System.Collections.Generic;
using System.Linq;
using core;

namespace board.monster {
	/// <summary>
	/// What all monsters of one kind share, read once from the YAML resource Board/Monsters.
	/// </summary>
	public class MonsterData {
		public string Name { get; private set; }
		public int BaseHappiness { get; private set; }
		/// <summary>
		/// One Types name per goal. A "Wild" goal makes any location meet the first open goal.
		/// </summary>
		public List<string> TypesToScore { get; private set; }
		public string IconResourcesPath { get; private set; }

		public static MonsterData GetMonster(string name) {
			if (monsters_s == null) {
				monsters_s = YamlHandler.LoadYamlResource<List<MonsterData>>(monstersResourcesPath_c).ToDictionary(monster => monster.Name);
			}
			return monsters_s[name];
		}

		const string monstersResourcesPath_c = "Board/Monsters";
		static Dictionary<string, MonsterData> monsters_s;
	}
}
