using System.Globalization;
using UnityEngine;

namespace player
{
	/// <summary>
	/// A character's entry in the players YAML.
	/// </summary>
	public class CharacterData
	{
		/// <summary>
		/// The colour that marks the character's player, as hex digits RRGGBB.
		/// </summary>
		public string PrimaryColor { get; set; }

		public Color GetPrimaryColor()
		{
			int rgb = int.Parse(PrimaryColor.TrimStart('#'), NumberStyles.HexNumber);
			return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f, 1f);
		}
	}
}
