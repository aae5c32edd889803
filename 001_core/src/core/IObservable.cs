/*
 * Lets observers register and unregister for alerts from this object.
 */
using System;


namespace core {
	public interface IObservable {

		void AddObserver(IObserver observer);

		void RemoveObserver(IObserver observer);
	}
}
