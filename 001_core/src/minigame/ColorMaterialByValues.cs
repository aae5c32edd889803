using System.Linq;
using UnityEngine;

namespace minigame
{
	/// <summary>
	/// Colours picked from a gradient of colours set at values.
	/// </summary>
	public static class ColorMaterialByValues
	{
		public struct MapEntry
		{
			public double value;
			public Color color;

			public MapEntry(double value, Color color)
			{
				this.value = value;
				this.color = color;
			}
		}

		/// <summary>
		/// The colour between the two entries around value, blended by where value lies between them;
		/// below the first entry or above the last, that entry's colour.
		/// </summary>
		public static Color GetGradientColor(double value, params MapEntry[] map)
		{
			MapEntry[] sorted = map.OrderBy(entry => entry.value).ToArray();
			if (value <= sorted[0].value)
			{
				return sorted[0].color;
			}
			for (int i = 1; i < sorted.Length; i++)
			{
				if (value <= sorted[i].value)
				{
					float t = (float)((value - sorted[i - 1].value) / (sorted[i].value - sorted[i - 1].value));
					return Color.Lerp(sorted[i - 1].color, sorted[i].color, t);
				}
			}
			return sorted[sorted.Length - 1].color;
		}
	}
}
