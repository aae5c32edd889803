/*
 * Lets an input source report whether the pause button was hit.
 */
namespace input {
	public interface IPauseHit {

		bool IsPauseButtonHit();
	}
}
