/*
 * Receives the checkpoint where a respawn happens, and notice of respawn completion.
 */
namespace minigame.BobsledRunGame {
	public interface IActOnRespawn {

		void OnRespawn(BobsledRunCheckpoint respawnedAt);

		void OnRespawnComplete();
	}
}
