/*
 * Lets an input source report whether the B button was hit.
 */
namespace input {
	public interface IBHit {

		bool IsBButtonHit();
	}
}
