using System;
using core.command;
using UnityEngine;

namespace minigame
{
	/// <summary>
	/// While enabled, drives a float parameter of an animator from a stack of commands that is
	/// executed with the value each frame (such as a player's horizontal input), easing towards it
	/// over the damp time.
	/// </summary>
	public class AnimatorTrackFloat : IDisposable
	{
		private Animator animator;
		private CommandStack<float> source;
		private ExecuteWithArgsCommand<float> command;
		private float dampTime;
		private string parameterName;
		private bool isEnabled;

		/// <param name="numArgs">How many arguments the source executes with; the first is tracked.</param>
		/// <param name="isPausable">If true, the parameter holds still while the game is paused.</param>
		public AnimatorTrackFloat(Animator animator, CommandStack<float> source, int numArgs, bool isPausable, float dampTime, string parameterName)
		{
			this.animator = animator;
			this.source = source;
			this.dampTime = dampTime;
			this.parameterName = parameterName;
			this.command = isPausable
				? new ExecuteWithArgsPausable<float>(numArgs, this.Track)
				: new ExecuteWithArgsCommand<float>(numArgs, this.Track);
		}

		public void Enable()
		{
			if (!this.isEnabled)
			{
				this.source.Add(this.command);
				this.isEnabled = true;
			}
		}

		public void Disable()
		{
			this.source.Remove(this.command);
			this.isEnabled = false;
		}

		public void Dispose()
		{
			this.Disable();
		}

		private void Track(params float[] values)
		{
			var current = this.animator.GetFloat(this.parameterName);
			var step = this.dampTime > 0f ? Mathf.Clamp01(time.Time.deltaTimeNoPause / this.dampTime) : 1f;
			this.animator.SetFloat(this.parameterName, current + (values[0] - current) * step);
		}
	}
}
