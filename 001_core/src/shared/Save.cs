using System.IO;
using core;
using UnityEngine;

namespace shared
{
	/// <summary>
	/// The player's save: named flags, controller remaps and the default board. It is read from a YAML
	/// file in the persistent data folder when it wakes, and written back when a flag asks for it.
	/// </summary>
	public class Save : MonoBehaviour
	{
		[SerializeField]
		private string saveFileName = "Save.yaml";

		public SaveData saveData = new SaveData();

		private string SavePath
		{
			get { return Path.Combine(Application.persistentDataPath, saveFileName); }
		}

		private void Awake()
		{
			if (File.Exists(SavePath))
			{
				saveData = YamlHandler.LoadYaml<SaveData>(SavePath);
			}
		}

		public bool IsFlagSet(string flag)
		{
			return saveData.Flags.ContainsKey(flag);
		}

		/// <summary>
		/// The flag's value, or null if it was never set.
		/// </summary>
		public double? TryGetFlag(string flag)
		{
			double value;
			return saveData.Flags.TryGetValue(flag, out value) ? value : (double?) null;
		}

		public void SetFlag(string flag, double value, bool shouldSaveNow = false)
		{
			saveData.Flags[flag] = value;
			if (shouldSaveNow)
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				YamlHandler.SaveYaml(saveData, SavePath);
			}
		}
	}
}
