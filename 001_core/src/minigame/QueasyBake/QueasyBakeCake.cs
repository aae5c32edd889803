using System.Collections.Generic;
using UnityEngine;

namespace minigame.QueasyBake
{
	/// <summary>
	/// A player's cake and the candles on it. Each frame every burner (a candle's flame, a player)
	/// bakes the cake within its radius on x and z, and the heat a spot has taken sets its score
	/// band. The heat is kept in a grid of cells over the bounds of the cake object's renderer; the
	/// cake itself is where the cake object's colliders are.
	/// </summary>
	public class QueasyBakeCake : MonoBehaviour
	{
		/// <summary>
		/// How done a spot is, from least to most.
		/// </summary>
		public enum ScoreBand
		{
			Raw,
			Underbaked,
			Great,
			Burnt
		}

		/// <summary>
		/// Seconds between the refreshes of one slice of an AI's reading of the cake; a whole reading
		/// takes numPartialUpdatesPerCycle refreshes.
		/// </summary>
		public const float updateInterval = 0.2f;
		public const int numPartialUpdatesPerCycle = 4;

		[SerializeField, Tooltip("The cake's model: its renderer's bounds hold the grid, its colliders the cake.")]
		private GameObject cakeObject;
		[SerializeField, Tooltip("The candles standing on the cake.")]
		private List<GameObject> candleObjects = new List<GameObject>();
		[SerializeField, Tooltip("Grid cells per unit on x and z.")]
		private float cellsPerUnit = 4f;
		[SerializeField, Tooltip("The heat at which a spot becomes Underbaked, Great and Burnt.")]
		private float[] bandThresholds = { 0.3f, 1f, 3f };
		private float[,] heat;
		private Bounds gridBounds;

		public GameObject CakeObject { get { return this.cakeObject; } }

		public List<GameObject> CandleObjects { get { return this.candleObjects; } }

		private float[,] Heat
		{
			get
			{
				if (this.heat == null)
				{
					this.gridBounds = this.cakeObject.GetComponent<MeshRenderer>().bounds;
					this.heat = new float[Mathf.CeilToInt(this.gridBounds.size.x * this.cellsPerUnit), Mathf.CeilToInt(this.gridBounds.size.z * this.cellsPerUnit)];
				}
				return this.heat;
			}
		}

		/// <summary>
		/// True where the cake is under or over the position, whatever its height.
		/// </summary>
		public static bool IsCakePositionValid(QueasyBakeCake cake, Vector3 position)
		{
			foreach (Collider piece in cake.cakeObject.GetComponentsInChildren<Collider>())
			{
				Bounds bounds = piece.bounds;
				if (position.x >= bounds.min.x && position.x <= bounds.max.x && position.z >= bounds.min.z && position.z <= bounds.max.z)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The band of the spot, or null off the cake.
		/// </summary>
		public static ScoreBand? GetCakePositionBurn(QueasyBakeCake cake, Vector3 position)
		{
			int x, z;
			if (!IsCakePositionValid(cake, position) || !cake.TryGetCell(position, out x, out z))
			{
				return null;
			}
			return cake.Band(cake.Heat[x, z]);
		}

		/// <summary>
		/// The band of the mean heat of the cake's cells within radius on x and z (a square), or of
		/// the centre's cell when none is; Raw off the cake.
		/// </summary>
		public ScoreBand ApproximateScoreInArea(Vector3 center, float radius)
		{
			float sum = 0f;
			int count = 0;
			int x, z;
			if (this.TryGetCell(center, out x, out z) && IsCakePositionValid(this, center))
			{
				sum = this.Heat[x, z];
				count = 1;
			}
			for (float dx = -radius; dx <= radius; dx += 1f / this.cellsPerUnit)
			{
				for (float dz = -radius; dz <= radius; dz += 1f / this.cellsPerUnit)
				{
					Vector3 spot = center + new Vector3(dx, 0f, dz);
					if ((dx != 0f || dz != 0f) && this.TryGetCell(spot, out x, out z) && IsCakePositionValid(this, spot))
					{
						sum += this.Heat[x, z];
						count++;
					}
				}
			}
			return this.Band(count > 0 ? sum / count : 0f);
		}

		public void Update()
		{
			float[,] grid = this.Heat;
			float cell = 1f / this.cellsPerUnit;
			foreach (QueasyBakeBurner burner in FindObjectsOfType<QueasyBakeBurner>())
			{
				Vector3 at = burner.transform.position;
				int xMin, zMin, xMax, zMax;
				this.TryGetCell(at - new Vector3(burner.radius, 0f, burner.radius), out xMin, out zMin);
				this.TryGetCell(at + new Vector3(burner.radius, 0f, burner.radius), out xMax, out zMax);
				for (int x = System.Math.Max(xMin, 0); x <= System.Math.Min(xMax, grid.GetLength(0) - 1); x++)
				{
					for (int z = System.Math.Max(zMin, 0); z <= System.Math.Min(zMax, grid.GetLength(1) - 1); z++)
					{
						Vector3 spot = new Vector3(this.gridBounds.min.x + (x + 0.5f) * cell, at.y, this.gridBounds.min.z + (z + 0.5f) * cell);
						// The burner's own cell always bakes, however small its radius.
						bool isOwnCell = Mathf.Abs(spot.x - at.x) <= cell / 2f && Mathf.Abs(spot.z - at.z) <= cell / 2f;
						if ((isOwnCell || (spot - at).magnitude <= burner.radius) && IsCakePositionValid(this, spot))
						{
							grid[x, z] += burner.heatPerSecond * time.Time.deltaTime;
						}
					}
				}
			}
		}

		private bool TryGetCell(Vector3 position, out int x, out int z)
		{
			float[,] grid = this.Heat;
			x = (int)System.Math.Floor((position.x - this.gridBounds.min.x) * this.cellsPerUnit);
			z = (int)System.Math.Floor((position.z - this.gridBounds.min.z) * this.cellsPerUnit);
			return x >= 0 && z >= 0 && x < grid.GetLength(0) && z < grid.GetLength(1);
		}

		private ScoreBand Band(float spotHeat)
		{
			int band = 0;
			while (band < this.bandThresholds.Length && spotHeat >= this.bandThresholds[band])
			{
				band++;
			}
			return (ScoreBand)band;
		}
	}
}
