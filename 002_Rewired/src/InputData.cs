/*
 * Tracks raw input states per key code, and reduces an axis's reported range to a resting value.
 * AxisData converts implicitly to AxisCalibration, so device range data can be assigned directly.
 * ButtonInput turns integer readings into a pressed flag kept in a loop-aware ButtonLoopSet.
 */
using Rewired;

internal class AxisCalibration {
    public readonly bool IsAbsolute;
    public readonly int Min;
    public readonly int Max;
    public int Fuzz;
    public int Flat;
    public readonly int Resolution;
    public readonly int Zero;

    public static AxisCalibration Create(int min, int max, int fuzz, int flat, int resolution) {
        return new AxisCalibration(min, max, fuzz, flat, resolution);
    }

    public static AxisCalibration CreateEmpty() {
        return new AxisCalibration();
    }

    /// <summary>
    /// Every number stays 0 and IsAbsolute stays false, for axes without range data.
    /// </summary>
    private AxisCalibration() {
        this.IsAbsolute = false;
    }

    private AxisCalibration(int min, int max, int fuzz, int flat, int resolution) {
        this.IsAbsolute = true;
        this.Min = min;
        this.Max = max;
        this.Fuzz = fuzz;
        this.Flat = flat;
        this.Resolution = resolution;
        // Only the locals are widened, so Min and Max keep the values passed in; the signed 16-bit
        // range serves just to derive Zero, which comes out 0 when min >= max.
        if(min >= max) {
            min = short.MinValue;
            max = short.MaxValue;
        }
        if(min < 0 && max > 0) {
            // A range straddling zero, such as -128..127, gives 128 - 128 = 0.
            this.Zero = (max + 1) + min;
        } else if(min < max && max > 0) {
            // An all-positive range such as 0..255 rests at (255 + 1) >> 1 = 128.
            this.Zero = (max + 1) >> 1;
        } else {
            this.Zero = 0;
        }
    }

    public override string ToString() {
        if(IsAbsolute) {
            return
                "isAbsolute: " + IsAbsolute +
                " Min: " + this.Min +
                " Max: " + this.Max +
                " Zero: " + this.Zero +
                " Fuzz: " + this.Fuzz +
                " Flat: " + this.Flat +
                " Res: " + this.Resolution
                ;
        } else {
            return "isAbsolute: " + IsAbsolute;
        }
    }

    /// <summary>
    /// A null source yields null rather than throwing.
    /// </summary>
    public static implicit operator AxisCalibration(AxisData source) {
        if(source == null) return null;

        return AxisCalibration.Create(source.Minimum, source.Maximum, source.Fuzz, source.Flat, source.Resolution);
    }
}

internal class UnboundInput : KeyState {
    public UnboundInput() : base(0) {}
}

internal class ButtonInput : KeyState {
    private ButtonLoopSet valueSource;

    public bool IsPressed { get { return ((UpdateLoopDataSet<ButtonLoopSet.ButtonData>)valueSource).Current.effectiveValue[0]; } }

    public ButtonInput(int keyCode, int initialValue) : base(keyCode) {
        // valueSource must exist before SetRawValue below writes into it.
        valueSource = new ButtonLoopSet(ReInput.UserData.ConfigVars.updateLoop, 1);
        SetRawValue(initialValue, ReInput.realTime);
    }

    public void ChangeUpdateLoop(UpdateLoopType updateLoop) {
        ((UpdateLoopDataSet<ButtonLoopSet.ButtonData>)valueSource).SetUpdateLoop(updateLoop);
    }

    public void ResetPressedThisFrame() {
        ((UpdateLoopDataSet<ButtonLoopSet.ButtonData>)valueSource).Current.ClearWasTrueThisFrame();
    }

    /// <summary>
    /// WasSet latches on the first positive value and is never cleared here; any value above 0
    /// counts as pressed.
    /// </summary>
    public void SetRawValue(int value, float time) {
        RawValue = value;
        if(!WasSet && value > 0) {
            WasSet = true;
        }
        valueSource.SetValue(0, value > 0, time);
    }
}
