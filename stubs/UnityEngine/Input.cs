// Stand-in for the Unity engine (assembly UnityEngine): keys and the keyboard. The host presses and releases keys;
// a key pressed reads as down during the next frame only.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        Backspace = 8, Escape = 27, Space = 32, Plus = 43, Minus = 45, Equals = 61, KeypadMinus = 269, KeypadPlus = 270,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public static class Input {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key) {
            return down.Contains(key);
        }

        /// <summary>The host presses (or releases) a key.</summary>
        public static void SetKey(KeyCode key, bool pressed) {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }

        internal static void NextFrame() {
            down.Clear();
        }
    }
}
