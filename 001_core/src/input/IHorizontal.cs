/*
 * Lets an input source supply a float horizontal input value.
 */
namespace input {
	
	public interface IHorizontal {

		float GetHorizontalInput();

	}
}
