/*
 * Wraps a fixed list of delegates as one command that runs them in order; a pausable subclass
 * skips all of them while the game is paused.
 */
using System.Collections.Generic;
using System.Linq;
using time;

namespace core.command
{
	public class ExecuteCommand : ICommand
	{
		public delegate void DoOnInput();

		private List<DoOnInput> thingsToExecute;
		
		public ExecuteCommand(params DoOnInput[] thingsToExecute)
		{
			this.thingsToExecute = new List<DoOnInput>(thingsToExecute);
		}

		public virtual void Execute()
		{
            for (int i = 0; i < thingsToExecute.Count; ++i)
            {
                thingsToExecute[i]();
            }

		}

        public bool Equals(ICommand other)
        {
            // Equal only when both hold the same delegates in the same order.
            return other is ExecuteCommand && thingsToExecute.SequenceEqual((other as ExecuteCommand).thingsToExecute);
        }
    }

    public class ExecuteCommandPausable : ExecuteCommand
	{
		public ExecuteCommandPausable(params DoOnInput[] thingsToExecute) : base(thingsToExecute)
		{
		}
		
		public override void Execute()
		{
			// While paused, none of the delegates run.
			if (!Time.IsPaused())
			{
				base.Execute();
			}
		}
	}
}
