/*
 * Exposes a read-only float angle delta for movement code.
 */
namespace shared.move {
	public interface IHaveAngleDelta {

		float AngleDelta { get; }
	}
}
