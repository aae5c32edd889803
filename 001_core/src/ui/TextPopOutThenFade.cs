using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
	/// <summary>
	/// A short text, such as a score, that pops out to full size, then fades while it drifts, and goes
	/// back to the Factory's pool when its time is up.
	/// </summary>
	public class TextPopOutThenFade : MonoBehaviour
	{
		/// <summary>
		/// The share of the lifetime spent growing; the rest is spent fading.
		/// </summary>
		private const float popOutShare_c = 0.2f;

		private Text text;
		private Vector3 startLocalPosition;
		private Vector3 travel;
		private float duration;
		private float age;

		public static class Factory
		{
			private const int poolSize_c = 8;

			private static Stack<TextPopOutThenFade> pool_s = new Stack<TextPopOutThenFade>();
			private static Transform poolParent_s;

			/// <summary>
			/// Makes the pool, kept across scenes. Create starts it too if it has not been.
			/// </summary>
			public static void StartPooling()
			{
				if (poolParent_s != null)
				{
					return;
				}

				var poolObject = new GameObject("TextPopOutThenFade pool");
				DontDestroyOnLoad(poolObject);
				poolParent_s = poolObject.transform;
				pool_s.Clear();
				for (int i = 0; i < poolSize_c; i++)
				{
					pool_s.Push(Make());
				}
			}

			/// <summary>
			/// Shows text at localPosition under parent; it moves by travel over its duration in seconds.
			/// </summary>
			public static TextPopOutThenFade Create(Transform parent, Vector3 localPosition, Vector3 travel,
				float duration, string text)
			{
				StartPooling();
				TextPopOutThenFade popOut = pool_s.Count > 0 ? pool_s.Pop() : Make();
				popOut.transform.SetParent(parent, false);
				popOut.transform.localPosition = localPosition;
				popOut.transform.localScale = Vector3.zero;
				popOut.startLocalPosition = localPosition;
				popOut.travel = travel;
				popOut.duration = duration;
				popOut.age = 0f;
				popOut.text.text = text;
				popOut.text.color = Color.white;
				popOut.gameObject.SetActive(true);
				return popOut;
			}

			internal static void Return(TextPopOutThenFade popOut)
			{
				popOut.gameObject.SetActive(false);
				popOut.transform.SetParent(poolParent_s, false);
				pool_s.Push(popOut);
			}

			private static TextPopOutThenFade Make()
			{
				var popOutObject = new GameObject("TextPopOutThenFade");
				popOutObject.SetActive(false);
				popOutObject.transform.SetParent(poolParent_s, false);
				var popOut = popOutObject.AddComponent<TextPopOutThenFade>();
				popOut.text = popOutObject.AddComponent<Text>();
				return popOut;
			}
		}

		private void Update()
		{
			age += Time.deltaTime;
			float progress = Mathf.Clamp01(age / duration);
			transform.localScale = Vector3.one * Mathf.Clamp01(progress / popOutShare_c);
			transform.localPosition = startLocalPosition + travel * progress;
			Color color = text.color;
			color.a = 1f - Mathf.Clamp01((progress - popOutShare_c) / (1f - popOutShare_c));
			text.color = color;
			if (age >= duration)
			{
				Factory.Return(this);
			}
		}
	}
}
