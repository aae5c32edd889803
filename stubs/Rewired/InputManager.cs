// Stand-in for Rewired's core library (Rewired_Core): the input manager component that a first scene holds. It starts
// Rewired when it wakes, updates it every frame and shuts it down when it is destroyed.
using Rewired.Data;

namespace Rewired {
    public class InputManager : UnityEngine.MonoBehaviour {
        /// <summary>The settings, players and default maps the scene sets up.</summary>
        public UserData userData = new UserData();

        private void Awake() {
            ReInput.Initialize(userData);
        }

        private void Update() {
            ReInput.Update();
        }

        private void OnDestroy() {
            ReInput.Shutdown();
        }
    }
}
