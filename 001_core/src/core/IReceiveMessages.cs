/*
 * Lets an object be handed a string message.
 */
namespace core {
	public interface IReceiveMessages {

		void GiveMessage(string message);
	}
}
