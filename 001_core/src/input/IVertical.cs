/*
 * Lets an input source supply a float vertical input value.
 */
namespace input {
	public interface IVertical {

		float GetVerticalInput();

	}
}
