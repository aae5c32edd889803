/*
 * Lets an input source report whether the pause button was released.
 */
namespace input {
	public interface IPauseReleased {

		bool IsPauseButtonReleased();
	}
}
