/*
 * Wraps delegates that take arguments as one command that requires a set argument count. A
 * pausable subclass skips the call entirely while the game is paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using time;

namespace core.command
{
	public class ExecuteWithArgsCommand<T> : ICommand<T>
	{
		public delegate void ThingToExecute(params T[] arguments);

		private List<ThingToExecute> thingsToExecute;
		private int numArgs;
		
		public ExecuteWithArgsCommand(int numArgs, params ThingToExecute[] thingsToExecute)
		{
			this.numArgs = numArgs;
			this.thingsToExecute = new List<ThingToExecute>(thingsToExecute);
		}

		public virtual void Execute(params T[] arguments)
		{
			// The count is checked before any delegate runs, so with numArgs 2 a call with three
			// arguments throws and runs none.
			if (arguments.Length != numArgs)
			{
				throw new ArgumentException("Expected exactly " + numArgs + " argument(s) to ExecuteWithArgsCommand.Execute.");
			}
			
			for (int i = 0; i < thingsToExecute.Count; ++i)
			{
				thingsToExecute[i](arguments);
			}
		}

        public bool Equals(ICommand<T> other)
        {
            ExecuteWithArgsCommand<T> otherCommand = other as ExecuteWithArgsCommand<T>;
            // Equality also requires the same argument count, so identical delegate lists with
            // counts 1 and 2 differ.
            return otherCommand != null && thingsToExecute.SequenceEqual(otherCommand.thingsToExecute) && numArgs == otherCommand.numArgs;
        }
    }
	
	public class ExecuteWithArgsPausable<T> : ExecuteWithArgsCommand<T>
	{
		public ExecuteWithArgsPausable(int numArgs, params ThingToExecute[] thingsToExecute) : base(numArgs, thingsToExecute)
		{
		}
		
		public override void Execute(params T[] arguments)
		{
			if (!Time.IsPaused())
			{
				base.Execute(arguments);
			}
		}
	}
}
