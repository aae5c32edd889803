/*
 * Works the same way as the plain command stack, but passes the same argument array to every
 * command it runs.
 */
using System.Collections.Generic;
using System.Linq;

namespace core.command
{
    public class CommandStack<T> : ICommand<T>
    {
        private List<ICommand<T>> commands;

        public CommandStack(params ICommand<T>[] commands)
        {
            this.commands = new List<ICommand<T>>(commands);
            // Starts in run-all mode.
            ShouldExecuteOnlyTop = false;
        }

        public bool ShouldExecuteOnlyTop { private get; set; }

        public void Add(ICommand<T> command)
        {
            // A duplicate is logged and dropped, so no command gets the arguments twice in one
            // Execute.
            if (commands.Contains(command))
            {
                Logger.Warning("Trying to add a duplicate command! Ignoring...");
                return;
            }
            commands.Add(command);
        }

        public void Remove(ICommand<T> command)
        {
            commands.Remove(command);
            if (commands.Count == 0)
            {
                // Resets to run-all mode once empty, so commands added later all run.
                ShouldExecuteOnlyTop = false;
            }
        }

        public void Execute(params T[] arguments)
        {
            // Iterating a copy keeps the loop intact if a command changes the list while running.
            var commandsCopy = new List<ICommand<T>>(commands); // In case Execute() modifies the list.

            if (ShouldExecuteOnlyTop)
            {
                commands.Last().Execute(arguments);
                return;
            }

            for (int i = 0; i < commandsCopy.Count; ++i)
            {
                commandsCopy[i].Execute(arguments);
            }
        }

        public bool Equals(ICommand<T> other)
        {
            // Equal only when both stacks hold the same commands in the same order.
            return other is CommandStack<T> && commands.SequenceEqual((other as CommandStack<T>).commands);
        }
    }
}
