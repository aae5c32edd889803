/*
 * Holds one analog key's integer reading and maps it to a float. The factories choose a
 * constructor and whether relative mode is on. SetValue and AddValue store the reading with its
 * time, and NormalizedValue scales it by the calibration or the range config, depending on the
 * mode.
 */
using Rewired.Utils;

internal class AnalogKeyState : KeyState {
    public readonly AxisCalibration Info;
    private readonly RangeConfig rangeConfig;
    private bool isRelativeMode;
    /// <summary>
    /// Time of the last SetValue, which relative mode checks against the range config timeout.
    /// </summary>
    private float lastValueTime;

    public bool IsRelativeMode {
        get {
            return isRelativeMode;
        }
        set {
            isRelativeMode = value;
        }
    }

    public float NormalizedValue {
        get {
            if (Info.IsAbsolute) {
                if (RawValue == Info.Zero)
                    return 0f;
                return Rewired.Utils.MathTools.ValueInNewRange(RawValue,
                    Info.Min, Info.Max,
                    -1f, 1f);
            }
            if (isRelativeMode) {
                int zeroValue = (rangeConfig != null)
                    ? rangeConfig.ZeroValue
                    : 0;
                if (rangeConfig != null && rangeConfig.Timeout > 0f) {
                    // Reading this property can change the state: with last value at 5.0, Timeout
                    // 0.1 and a read at 5.2, RawValue is reset to ZeroValue.
                    if (Rewired.ReInput.realTime > (lastValueTime + rangeConfig.Timeout)) {
                        RawValue = zeroValue;
                    }
                }
                if (rangeConfig != null)
                    return Rewired.Utils.MathTools.ValueInNewRange(RawValue,
                        rangeConfig.Minimum, rangeConfig.Maximum,
                        -1f, 1f);
                // With no range config, the raw integer is returned unscaled.
                return RawValue;
            }
            return RawValue;
        }
    }

    private AnalogKeyState(int keyCode, RangeConfig relInfo = null)
        : base(keyCode) {
        Info = AxisCalibration.CreateEmpty();
        rangeConfig = relInfo;
        // A zero start leaves WasSet false until a nonzero value arrives.
        SetValue(0, Rewired.ReInput.realTime);
    }

    private AnalogKeyState(int keyCode, AxisData absInfo)
        : base(keyCode) {
        Info = (AxisCalibration)absInfo;
        SetValue(absInfo.Value, Rewired.ReInput.realTime);
    }

    public void SetValue(int value, float time) {
        RawValue = value;
        lastValueTime = time;
        // WasSet latches on the first nonzero value, and nothing here clears it.
        if (!WasSet)
            if (value != 0) { WasSet = true; }
    }

    public void AddValue(int delta, float time) {
        SetValue(RawValue + delta, time);
    }

    public static AnalogKeyState CreateAbsolute(int keyCode) {
        return new AnalogKeyState(keyCode);
    }

    public static AnalogKeyState CreateRelative(int keyCode, RangeConfig config) {
        AnalogKeyState state = new AnalogKeyState(keyCode, config);
        // Neither constructor sets relative mode, so it is turned on here.
        state.isRelativeMode = true;
        return state;
    }

    public static AnalogKeyState CreateFromInfo(int keyCode, AxisData info) {
        return new AnalogKeyState(keyCode, info);
    }
}
