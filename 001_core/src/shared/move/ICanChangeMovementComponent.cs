/*
 * Replaces an object's movement components with any number of new ones.
 */
namespace shared.move {
	public interface ICanChangeMovementComponent {

		void ReplaceMovementComponents(params MovementComponentBase[] newMovementComponents);
	}
}
