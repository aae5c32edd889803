using System.Collections.Generic;
using UnityEngine;
using Random = core.Random;

namespace minigame.QueasyBake
{
	/// <summary>
	/// Scatters points at random but evenly, by binary space partition: the rectangle from min to max
	/// is split across its longer side, in proportion to the points each part is to hold, again and
	/// again until each part holds one point, placed at random in it and padding in from its edges.
	/// The points come in the order of their parts.
	/// </summary>
	public static class BSPGenerator
	{
		public static List<Vector2> GetRandomPoints(int count, Vector2 padding, Vector2 min, Vector2 max)
		{
			List<Vector2> points = new List<Vector2>();
			AddPoints(count, padding, min, max, points);
			return points;
		}

		private static void AddPoints(int count, Vector2 padding, Vector2 min, Vector2 max, List<Vector2> points)
		{
			if (count == 1)
			{
				points.Add(new Vector2(Random.Range(min.x + padding.x, max.x - padding.x), Random.Range(min.y + padding.y, max.y - padding.y)));
			}
			else if (count > 1)
			{
				int firstCount = count / 2;
				float share = firstCount / (float)count;
				bool isAcrossX = max.x - min.x >= max.y - min.y;
				Vector2 splitMax = isAcrossX ? new Vector2(min.x + (max.x - min.x) * share, max.y) : new Vector2(max.x, min.y + (max.y - min.y) * share);
				Vector2 splitMin = isAcrossX ? new Vector2(splitMax.x, min.y) : new Vector2(min.x, splitMax.y);
				AddPoints(firstCount, padding, min, splitMax, points);
				AddPoints(count - firstCount, padding, splitMin, max, points);
			}
		}
	}
}
