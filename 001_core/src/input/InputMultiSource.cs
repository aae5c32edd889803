using System.Collections.Generic;
using System.Linq;

namespace input
{
	/// <summary>
	/// One input source made of several: each button and axis is read from the sources added for it, such as one AI
	/// for the A button and another for the axes. A button is down if any of its sources has it down, and the axes of
	/// several sources add up; what no source was added for reads as untouched. Disposing it disposes every part.
	/// </summary>
	public class InputMultiSource : IInputSource
	{
		private readonly List<IAHit> aHits = new List<IAHit>();
		private readonly List<IAReleased> aReleases = new List<IAReleased>();
		private readonly List<IHorizontal> horizontals = new List<IHorizontal>();
		private readonly List<IVertical> verticals = new List<IVertical>();

		public void AddIAHit(IAHit source)
		{
			aHits.Add(source);
		}

		public void AddIAReleased(IAReleased source)
		{
			aReleases.Add(source);
		}

		public void AddIHorizontal(IHorizontal source)
		{
			horizontals.Add(source);
		}

		public void AddIVertical(IVertical source)
		{
			verticals.Add(source);
		}

		public bool IsAButtonHit()
		{
			return aHits.Exists(s => s.IsAButtonHit());
		}

		public bool IsAButtonReleased()
		{
			return aReleases.Exists(s => s.IsAButtonReleased());
		}

		public bool IsBButtonHit()
		{
			return false;
		}

		public bool IsBButtonReleased()
		{
			return false;
		}

		public bool IsPauseButtonHit()
		{
			return false;
		}

		public bool IsPauseButtonReleased()
		{
			return false;
		}

		public float GetHorizontalInput()
		{
			float sum = 0f;
			horizontals.ForEach(s => sum += s.GetHorizontalInput());
			return sum;
		}

		public float GetVerticalInput()
		{
			float sum = 0f;
			verticals.ForEach(s => sum += s.GetVerticalInput());
			return sum;
		}

		public void Dispose()
		{
			ForEachPart(part => part.Dispose());
		}

		public void Undispose()
		{
			ForEachPart(part => part.Undispose());
		}

		/// <summary>
		/// Each undisposable part once, however many inputs it was added for.
		/// </summary>
		private void ForEachPart(System.Action<IUndisposable> act)
		{
			var parts = new List<IUndisposable>();
			foreach (var source in aHits.Concat<object>(aReleases).Concat(horizontals).Concat(verticals))
			{
				if (source is IUndisposable part && !parts.Contains(part))
				{
					parts.Add(part);
					act(part);
				}
			}
		}
	}
}
