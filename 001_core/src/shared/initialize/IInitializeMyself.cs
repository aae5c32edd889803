/*
 * Lets an object run its own parameterless setup.
 */
namespace shared.initialize {
	public interface IInitializeMyself {

		void Initialize();
    }
}
