using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The extension methods the minigames call.
/// </summary>
public static partial class Extensions
{
	public static T GetComponentOrThrow<T>(this GameObject gameObject)
	{
		return ThrowIfMissing(gameObject.GetComponent<T>(), gameObject);
	}

	public static T GetComponentInChildrenOrThrow<T>(this GameObject gameObject)
	{
		return ThrowIfMissing(gameObject.GetComponentInChildren<T>(), gameObject);
	}

	private static T ThrowIfMissing<T>(T component, GameObject gameObject)
	{
		if (component == null || component is UnityEngine.Object && (component as UnityEngine.Object) == null)
		{
			throw new InvalidOperationException(gameObject.name + " has no " + typeof(T).Name + ".");
		}

		return component;
	}

	public static Vector3 MultiplyBy(this Vector3 vector, float x, float y, float z)
	{
		return new Vector3(vector.x * x, vector.y * y, vector.z * z);
	}

	/// <summary>
	/// Gives the renderer its own copies of its materials in the player's colour: what is painted
	/// recolorToWhiten takes the primary colour, and what is painted recolorToBlacken a dark shade of
	/// it.
	/// </summary>
	public static void RecolorMainTexture(this Renderer renderer, Color primary, Color recolorToWhiten, Color recolorToBlacken,
		bool isOnPlayer, bool overwritePreviouslyGeneratedTexture)
	{
		Material[] materials = renderer.materials;
		for (int i = 0; i < materials.Length; i++)
		{
			Color color = materials[i].color;
			materials[i] = new Material(materials[i]);
			materials[i].color = IsColor(color, recolorToWhiten) ? primary
				: IsColor(color, recolorToBlacken) ? new Color(primary.r * 0.5f, primary.g * 0.5f, primary.b * 0.5f, primary.a)
				: color;
		}

		renderer.materials = materials;
	}

	private static bool IsColor(Color a, Color b)
	{
		return Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) < 0.02f;
	}

	public static Vector3 AddTo(this Vector3 vector, float x = 0f, float y = 0f, float z = 0f)
	{
		return new Vector3(vector.x + x, vector.y + y, vector.z + z);
	}

	/// <summary>
	/// Runs the routines one after the other on the behaviour.
	/// </summary>
	public static Coroutine StartCoroutineSequence(this MonoBehaviour behaviour, params IEnumerator[] sequence)
	{
		return behaviour.StartCoroutine(shared.Coroutines.DoCoroutineSequence(sequence));
	}
}
