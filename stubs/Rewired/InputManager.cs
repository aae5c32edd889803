// Stand-in for Rewired's core library (Rewired_Core): the input manager component that a first scene holds. It starts
// Rewired when it wakes, updates it every frame and shuts it down when it is destroyed.
using Rewired.Data;

namespace Rewired {
    public class InputManager : UnityEngine.MonoBehaviour {
        private void Awake() {
            ReInput.Initialize(new ConfigVars());
        }

        private void Update() {
            ReInput.Update();
        }

        private void OnDestroy() {
            ReInput.Shutdown();
        }
    }
}
