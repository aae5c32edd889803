/*
 * Lets an input source report whether the A button was released.
 */
namespace input {
	public interface IAReleased {

		bool IsAButtonReleased();
	}
}
