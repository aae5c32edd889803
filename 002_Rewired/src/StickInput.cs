/*
 * Tracks a two-axis stick under one KeyState, with X in the inherited RawValue and Y in its own
 * field. It reports direction as an angle and ignores readings for a settling second after
 * creation.
 */
using System;
using Rewired;

internal class StickInput : KeyState {
    const float defaultTimeout = 1.0f;
    public readonly int YKeyCode;
    private int _axisValue;
    private AxisCalibration _rangeX;
    private AxisCalibration _rangeY;
    private float _initAxisTimeout;
    private bool _initAxisWaitStatus;
    public int RawX { get { return RawValue; } }
    public int RawY { get { return _axisValue; } }
    public void Describe(out string absX, out string absY) {
        absX = " Value: " + RawValue + " " + _rangeX;
        absY = " Value: " + _axisValue + " " + _rangeY;
    }
    public int Angle {
        get {
            if(RawValue == 0 && _axisValue == 0) return -1;
            // Worked values: x=100,y=0 gives 90 (returned 9000); x=-100,y=0 gives -90, wrapped to
            // 270.
            int angle = (int)(Math.Atan2(RawValue, _axisValue * -1f) * 180d / Math.PI);
            if(angle < 0) angle += 360;
            return angle * 100;
        }
    }
    public StickInput(int keyCodeX, int keyCodeY, AxisData absInfoX, AxisData absInfoY) : base(keyCodeX) {
        this.YKeyCode = keyCodeY;
        this._rangeX = absInfoX;
        this._rangeY = absInfoY;
        float now = ReInput.realTime;
        // These run before the wait flag is raised, so both zeros are stored.
        SetAxisValue(0, 0, now);
        SetAxisValue(0, 1, now);
        this._initAxisTimeout = ReInput.time.unscaledTime + StickInput.defaultTimeout;
        this._initAxisWaitStatus = true;
    }
    public void SetAxisValue(int value, int axisId, float time) {
        // The first call after the unscaled timeout clears the flag and is applied.
        if(this._initAxisWaitStatus) {
            if(ReInput.time.unscaledTime > this._initAxisTimeout) {
                this._initAxisWaitStatus = false;
            } else {
                return;
            }
        }
        // Any axisId other than 0 writes Y.
        if(axisId == 0) {
            this.RawValue = value;
        } else {
            this._axisValue = value;
        }
        if(!this.WasSet && value != 0) {
            this.WasSet = true;
        }
    }
}
