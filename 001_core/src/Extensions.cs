using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods of the game. They are in the global namespace, the one namespace that every
/// file calling them can see.
/// </summary>
public static partial class Extensions
{
	/// <summary>
	/// The box around every renderer and collider of the object and its children.
	/// </summary>
	public static Bounds GetBoundsOrThrow(this GameObject gameObject)
	{
		List<Bounds> all = new List<Bounds>();
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
		{
			all.Add(renderer.bounds);
		}

		foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>())
		{
			all.Add(collider.bounds);
		}

		if (all.Count == 0)
		{
			throw new InvalidOperationException(gameObject.name + " has no renderer or collider to take bounds from.");
		}

		Vector3 min = all[0].min, max = all[0].max;
		foreach (Bounds bounds in all)
		{
			min = new Vector3(Math.Min(min.x, bounds.min.x), Math.Min(min.y, bounds.min.y), Math.Min(min.z, bounds.min.z));
			max = new Vector3(Math.Max(max.x, bounds.max.x), Math.Max(max.y, bounds.max.y), Math.Max(max.z, bounds.max.z));
		}

		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>
	/// Puts the list in a random order, drawn from core.Random, so a seed set there gives the same order again.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = core.Random.Range(0, i + 1);
			T swapped = list[i];
			list[i] = list[j];
			list[j] = swapped;
		}
	}

	/// <summary>
	/// The list's items in a random order (as Shuffle), in a new queue; the list is left as it is.
	/// </summary>
	public static Queue<T> ShuffleToQueue<T>(this IList<T> list)
	{
		List<T> shuffled = new List<T>(list);
		shuffled.Shuffle();
		return new Queue<T>(shuffled);
	}

	public static void EnqueueAll<T>(this Queue<T> queue, IEnumerable<T> items)
	{
		foreach (T item in items)
		{
			queue.Enqueue(item);
		}
	}
}
