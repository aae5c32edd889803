/*
 * Groups commands into one command that runs all of them in order of adding, or only the last one
 * added when ShouldExecuteOnlyTop is set.
 */
using System.Collections.Generic;
using System.Linq;

namespace core.command
{
    public class CommandStack : ICommand
    {
        private List<ICommand> commands;

        public CommandStack(params ICommand[] commands)
        {
            this.commands = new List<ICommand>(commands);
            // Starts in run-all mode.
            ShouldExecuteOnlyTop = false;
        }

        public bool ShouldExecuteOnlyTop { private get; set; }

        public void Add(ICommand command)
        {
            // A duplicate command is logged and dropped, so each command runs at most once per
            // Execute.
            if (commands.Contains(command))
            {
                Logger.Warning("Trying to add a duplicate command! Ignoring...");
                return;
            }
            commands.Add(command);
        }

        public void Remove(ICommand command)
        {
            commands.Remove(command);
            if (commands.Count == 0)
            {
                // Resets to run-all mode once empty, so commands added later all run.
                ShouldExecuteOnlyTop = false;
            }
        }

        public void Execute()
        {
            // Iterating a copy keeps the loop intact if a command adds or removes commands during
            // Execute.
            var commandsCopy = new List<ICommand>(commands); // In case Execute() modifies the list.

            if (ShouldExecuteOnlyTop)
            {
                commandsCopy.Last().Execute();
                return;
            }

            for (int i = 0; i < commandsCopy.Count; ++i)
            {
                commandsCopy[i].Execute();
            }
        }

        public bool Equals(ICommand other)
        {
            // Order matters: a stack of (a, b) does not equal a stack of (b, a).
            return other is CommandStack && commands.SequenceEqual((other as CommandStack).commands);
        }
    }
}
