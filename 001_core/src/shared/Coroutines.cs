using System;
using System.Collections;
using UnityEngine;
using Time = time.Time;

namespace shared
{
	/// <summary>
	/// Routines to run with StartCoroutine: a value, position, rotation or scale moved from where it is to a target over
	/// a duration, a delayed action, and a sequence. Each lerp sets its value every frame, ends exactly on the target and
	/// then calls onFinish. Where a lerp takes isGameTime, true runs it on the game's clock (it stops while paused and
	/// follows the time scale) and false on the frame's time.
	/// </summary>
	public static class Coroutines
	{
		public static IEnumerator LerpArbitrary<T>(Action<T> howToSet, T from, T to, bool isGameTime, float duration,
			Func<T, T, float, T> lerpFunction, Action onFinish = null)
		{
			for (float elapsed = 0f; elapsed < duration; elapsed += isGameTime ? Time.deltaTime : Time.deltaTimeNoPause)
			{
				howToSet(lerpFunction(from, to, elapsed / duration));
				yield return null;
			}

			howToSet(lerpFunction(from, to, 1f));
			if (onFinish != null)
			{
				onFinish();
			}
		}

		/// <summary>
		/// The float lerp, which also takes whole numbers for the ends.
		/// </summary>
		public static IEnumerator LerpArbitrary(Action<float> howToSet, float from, float to, bool isGameTime,
			float duration, Func<float, float, float, float> lerpFunction, Action onFinish = null)
		{
			return LerpArbitrary<float>(howToSet, from, to, isGameTime, duration, lerpFunction, onFinish);
		}

		public static IEnumerator LerpPosition(Transform transform, Vector3 target, bool isGameTime, float duration,
			bool isLocal, Func<float, float, float, float> lerpFunction, Action onFinish = null)
		{
			Vector3 from = isLocal ? transform.localPosition : transform.position;
			IEnumerator lerp = Lerp(isGameTime, duration, lerpFunction, t =>
			{
				Vector3 position = from + (target - from) * t;
				if (isLocal)
				{
					transform.localPosition = position;
				}
				else
				{
					transform.position = position;
				}
			}, onFinish);
			while (lerp.MoveNext())
			{
				yield return lerp.Current;
			}
		}

		public static IEnumerator LerpRotation(Transform transform, Quaternion target, bool isGameTime, float duration,
			bool isLocal, Func<float, float, float, float> lerpFunction, Action onFinish = null)
		{
			Quaternion from = isLocal ? transform.localRotation : transform.rotation;
			IEnumerator lerp = Lerp(isGameTime, duration, lerpFunction, t =>
			{
				Quaternion rotation = Quaternion.Lerp(from, target, t);
				if (isLocal)
				{
					transform.localRotation = rotation;
				}
				else
				{
					transform.rotation = rotation;
				}
			}, onFinish);
			while (lerp.MoveNext())
			{
				yield return lerp.Current;
			}
		}

		/// <summary>
		/// Scales in local space, on the game's clock.
		/// </summary>
		public static IEnumerator LerpScale(Transform transform, Vector3 target, float duration,
			Func<float, float, float, float> lerpFunction, Action onFinish = null)
		{
			Vector3 from = transform.localScale;
			IEnumerator lerp = Lerp(true, duration, lerpFunction, t => { transform.localScale = from + (target - from) * t; }, onFinish);
			while (lerp.MoveNext())
			{
				yield return lerp.Current;
			}
		}

		/// <summary>
		/// Moves and turns onto the target's position and rotation (followed as it moves) on the game's clock. A null
		/// easing is Linear.
		/// </summary>
		public static IEnumerator LerpPosRot(Transform moving, Transform target, float duration,
			Func<float, float, float, float> positionLerpFunction, Func<float, float, float, float> rotationLerpFunction,
			Action onFinish = null)
		{
			Vector3 fromPosition = moving.position;
			Quaternion fromRotation = moving.rotation;
			Func<float, float, float, float> positionLerp = positionLerpFunction ?? CoroutineLerps.Linear;
			Func<float, float, float, float> rotationLerp = rotationLerpFunction ?? CoroutineLerps.Linear;
			IEnumerator lerp = Lerp(true, duration, CoroutineLerps.Linear, t =>
			{
				moving.position = fromPosition + (target.position - fromPosition) * positionLerp(0f, 1f, t);
				moving.rotation = Quaternion.Lerp(fromRotation, target.rotation, rotationLerp(0f, 1f, t));
			}, onFinish);
			while (lerp.MoveNext())
			{
				yield return lerp.Current;
			}
		}

		/// <summary>
		/// Waits delay seconds of game time, then acts.
		/// </summary>
		public static IEnumerator DoIn(float delay, Action action)
		{
			for (float elapsed = 0f; elapsed < delay; elapsed += Time.deltaTime)
			{
				yield return null;
			}

			action();
		}

		/// <summary>
		/// Runs the routines one after the other.
		/// </summary>
		public static IEnumerator DoCoroutineSequence(params IEnumerator[] sequence)
		{
			foreach (IEnumerator routine in sequence)
			{
				while (routine.MoveNext())
				{
					yield return routine.Current;
				}
			}
		}

		/// <summary>
		/// Calls set with the eased fraction (0 to 1) each frame.
		/// </summary>
		private static IEnumerator Lerp(bool isGameTime, float duration, Func<float, float, float, float> lerpFunction,
			Action<float> set, Action onFinish)
		{
			return LerpArbitrary<float>(set, 0f, 1f, isGameTime, duration, lerpFunction, onFinish);
		}
	}
}
