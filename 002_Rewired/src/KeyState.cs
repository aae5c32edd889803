/*
 * Base state for one key. It holds the key code and an integer reading, and subclasses write
 * RawValue and latch WasSet when input first arrives.
 */
using Rewired.Utils;

internal abstract class KeyState {
    public readonly int KeyCode;
    protected int RawValue;
    protected bool WasSet;

    public int CurrentValue {
        get {
            return RawValue;
        }
    }

    public bool WasEverPressed {
        get {
            return WasSet;
        }
    }

    public int Code { get { return KeyCode; } }

    public bool HasReceivedInput { get { return WasSet; } }

    public KeyState(int keyCode) {
        KeyCode = keyCode;
    }
}
