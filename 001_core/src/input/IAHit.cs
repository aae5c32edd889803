/*
 * Lets an input source report whether the A button was hit.
 */
namespace input {
	public interface IAHit {

		bool IsAButtonHit();
	}
}
