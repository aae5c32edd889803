/*
 * Lets an object set itself up from a PlayerProfile.
 */
using player;


namespace shared.initialize {
	public interface IInitializeWithPlayerProfile {

		void Initialize(PlayerProfile playerProfile);
    }
}
