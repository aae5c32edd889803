/*
 * Exposes a read-only float value in normalized form.
 */
namespace shared.objectWith {
	public interface INormalizedFloat {

		float NormalizedValue { get; }
	}
}
