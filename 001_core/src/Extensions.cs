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
		bool hasBounds = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
		{
			Encapsulate(renderer.bounds, ref hasBounds, ref min, ref max);
		}

		foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>())
		{
			Encapsulate(collider.bounds, ref hasBounds, ref min, ref max);
		}

		if (!hasBounds)
		{
			throw new InvalidOperationException(gameObject.name + " has no renderer or collider to take bounds from.");
		}

		return new Bounds((min + max) * 0.5f, max - min);
	}

	private static void Encapsulate(Bounds bounds, ref bool hasBounds, ref Vector3 min, ref Vector3 max)
	{
		Vector3 lo = bounds.min, hi = bounds.max;
		min = hasBounds ? new Vector3(Math.Min(min.x, lo.x), Math.Min(min.y, lo.y), Math.Min(min.z, lo.z)) : lo;
		max = hasBounds ? new Vector3(Math.Max(max.x, hi.x), Math.Max(max.y, hi.y), Math.Max(max.z, hi.z)) : hi;
		hasBounds = true;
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
