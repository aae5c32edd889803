/*
 * Notifies an object when a minigame starts and when it ends.
 */
namespace minigame {
	public interface IWantMinigameState {

		void OnMinigameStart();

		void OnMinigameEnd();
	}
}
