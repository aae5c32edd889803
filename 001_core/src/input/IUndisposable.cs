/*
 * Adds an Undispose method to IDisposable for objects that support it.
 */
using System;


namespace input {
	public interface IUndisposable : IDisposable {

		void Undispose();
	}
}
