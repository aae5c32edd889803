/*
 * Receives an alert naming the observed source plus an extra info string.
 */
using System;


namespace core {
	public interface IObserver {

		void Alert(IObservable observee, string additionalInfo);
	}
}
