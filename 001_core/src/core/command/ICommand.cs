/*
 * Declares commands that run with no arguments or with any number of same-typed arguments, and
 * that can be compared for equality.
 */
using System;


namespace core.command {
	
	public interface ICommand : IEquatable<ICommand> {

		void Execute();
	}

	/// <summary>
	/// Like ICommand<void>
	/// </summary>
	public interface ICommand<T> : IEquatable<ICommand<T>> {
		
		void Execute(params T[] arguments);
	}
}
