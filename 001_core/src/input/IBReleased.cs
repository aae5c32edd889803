/*
 * Lets an input source report whether the B button was released.
 */
namespace input {
	public interface IBReleased {

		bool IsBButtonReleased();
	}
}
