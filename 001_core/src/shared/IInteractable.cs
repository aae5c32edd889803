/*
 * Handles an Interactor's hit and its hold, with a flag marking the start of a hold.
 */
using shared.move;


namespace shared {
	public interface IInteractable {

		void InteractHit(Interactor interactor);

		void InteractHold(Interactor interactor, bool isStartingHold);
	}
}
