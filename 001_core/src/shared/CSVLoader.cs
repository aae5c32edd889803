using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace shared {
	/// <summary>
	/// Reads a CSV text asset from Resources into rows of cells. A cell in double quotes may hold commas, line breaks
	/// and doubled quotes.
	/// </summary>
	public class CSVLoader {
		public class Entry {
			public string[] contents;
		}

		public List<Entry> Load(string resourcesPath) {
			string text = ResourceLoader.Get<TextAsset>(resourcesPath, false).text;
			var entries = new List<Entry>();
			var cells = new List<string>();
			var cell = new StringBuilder();
			bool isQuoted = false;
			for (int i = 0; i <= text.Length; i++) {
				char c = i < text.Length ? text[i] : '\n';
				if (isQuoted) {
					if (c != '"') {
						cell.Append(c);
					}
					else if (i + 1 < text.Length && text[i + 1] == '"') {
						cell.Append(text[++i]);
					}
					else {
						isQuoted = false;
					}
				}
				else if (c == '"') {
					isQuoted = true;
				}
				else if (c == ',' || c == '\n') {
					cells.Add(cell.ToString());
					cell.Clear();
					if (c == '\n') {
						// A blank line (the last one too) gives no entry.
						if (cells.Count > 1 || cells[0].Length > 0) {
							entries.Add(new Entry { contents = cells.ToArray() });
						}
						cells.Clear();
					}
				}
				else if (c != '\r') {
					cell.Append(c);
				}
			}
			return entries;
		}
	}
}
