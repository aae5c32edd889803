/*
 * Wraps a single float value that can be read and written.
 */
namespace shared.objectWith {
	public interface IFloat {

		float Value { get; set; }
	}
}
