using System;
using System.Linq;

namespace input
{
	/// <summary>
	/// The menu's input: any of the given sources. A button counts if any source has it, and an axis
	/// is the one furthest from rest. The sources stay their players'; disposing this only silences it.
	/// </summary>
	public class InputSourceMenuAllHumans : IInputSource
	{
		private IInputSource[] sources;
		private bool isDisposed;

		public InputSourceMenuAllHumans(IInputSource[] sources)
		{
			this.sources = sources.Where(s => s != null).ToArray();
		}

		private bool Any(Func<IInputSource, bool> button)
		{
			return !isDisposed && sources.Any(button);
		}

		private float Furthest(Func<IInputSource, float> axis)
		{
			float furthest = 0f;
			for (int i = 0; !isDisposed && i < sources.Length; i++)
			{
				float value = axis(sources[i]);
				if (Math.Abs(value) > Math.Abs(furthest))
				{
					furthest = value;
				}
			}

			return furthest;
		}

		public bool IsAButtonHit()
		{
			return Any(s => s.IsAButtonHit());
		}

		public bool IsAButtonReleased()
		{
			return Any(s => s.IsAButtonReleased());
		}

		public bool IsBButtonHit()
		{
			return Any(s => s.IsBButtonHit());
		}

		public bool IsBButtonReleased()
		{
			return Any(s => s.IsBButtonReleased());
		}

		public bool IsPauseButtonHit()
		{
			return Any(s => s.IsPauseButtonHit());
		}

		public bool IsPauseButtonReleased()
		{
			return Any(s => s.IsPauseButtonReleased());
		}

		public float GetHorizontalInput()
		{
			return Furthest(s => s.GetHorizontalInput());
		}

		public float GetVerticalInput()
		{
			return Furthest(s => s.GetVerticalInput());
		}

		public void Dispose()
		{
			isDisposed = true;
		}

		public void Undispose()
		{
			isDisposed = false;
		}
	}
}
