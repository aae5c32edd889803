/*
 * Exposes a HID device whose reports are decoded by a supplied driver as a joystick with buttons,
 * axes and hats. Create builds the object, which binds the driver to the device, sizes its element
 * arrays from the driver's counts and subscribes to ReportParsed. Each parsed report then runs
 * OnReportParsed, which copies the driver's latest values into local state under locks. Update and
 * UpdateFinished move the button set between update loops and clear per-frame flags, while the
 * getters read that same locked state. Vibration calls go straight to the driver.
 */
using Rewired;
using Rewired.HID;
using Rewired.HID.Drivers;
using Rewired.Utils;
using System;

internal sealed class CustomHidJoystick : HidJoystick, IDisposable, IHidDevice, IControllerDevice {

    /// <summary>
    /// ReadButtons invokes this without a null check, so SetElementChangedDelegate has to run
    /// before the first report is parsed.
    /// </summary>
    private ElementChangedCallback elementChangedCallback;
    /// <summary>
    /// Holds button states per update loop; its Current entry backs ButtonValues and
    /// IsButtonPressed, and the object itself is the lock for all button data.
    /// </summary>
    private ButtonLoopSet currentPolledDataSet;
    private HidAxisElement[] axisElements;
    private HidHatElement[] hatElements;
    /// <summary>
    /// Holds the last computed hat angles and is filled with -1 until a report is read; it also
    /// serves as the lock for hat reads and writes.
    /// </summary>
    private int[] hatValues;

    private Rewired.HID.HIDAccelerometer[] accelerometerElements;
    private Rewired.HID.HIDGyroscope[] gyroscopeElements;
    private Rewired.HID.HIDTouchpad[] touchpadElements;
    /// <summary>
    /// Counts are copied from the driver once, in InitElements; every index check compares against
    /// them rather than against array lengths.
    /// </summary>
    private int buttonCount = 0;
    private int axisCount = 0;
    private int hatCount = 0;
    private int accelerometerCount = 0;
    private int gyroscopeCount = 0;
    private int touchpadCount = 0;
    private bool disposed;

    /// <summary>
    /// The driver is set first because InitElements reads counts and element arrays through
    /// hidDevice.Driver. The ReportParsed subscription comes last, so no report reaches
    /// OnReportParsed before the arrays exist. On failure the constructor logs, disposes and
    /// rethrows, and Create turns that into null.
    /// </summary>
    private CustomHidJoystick(HidDevice hidDevice, HIDDeviceDriver driver, HidOutputReportHandler hidOutputReportHandler) : base(hidDevice) {
        try {
            if((object)driver == null) throw new System.ArgumentNullException("driver");
            hidDevice.SetDriver(hidOutputReportHandler, driver);
            // Init elements
            InitElements();
            hidDevice.ReportParsed += OnReportParsed;
        } catch {
            Rewired.Logger.LogWarning("Error creating Custom HID joystick!");
            Dispose();
            throw;
        }
    }

    // methods

    public bool[] ButtonValues {
        get {
            return currentPolledDataSet.Current.effectiveValue;
        }
    }
    public int[] HatValues {
        get { return hatValues; }
    }
    public bool HasAnyElements {
        // Accelerometers, gyroscopes and touchpads are not counted, so a device with only those
        // reports no elements.
        get { return buttonCount > 0 || axisCount > 0 || hatCount > 0; }
    }

    public bool IsButtonPressed(int buttonIndex) {
        // Out-of-range indices return false instead of throwing.
        if(buttonIndex < 0 || buttonIndex >= buttonCount) return false;
        lock(currentPolledDataSet) {
            return currentPolledDataSet.Current.effectiveValue[buttonIndex];
        }
    }
    public float GetAxisValue(int axisIndex) {
        // A null slot, left by a missing driver entry, reads as 0 in the same way as a bad index.
        if(axisIndex < 0 || axisIndex >= axisCount || axisElements[axisIndex] == null) return 0.0f;
        lock(axisElements) {
            return NormalizeAxisValue(axisElements[axisIndex].Value);
        }
    }
    public float GetAxisRawValue(int axisIndex) {
        if(axisIndex < 0 || axisIndex >= axisCount || axisElements[axisIndex] == null) return 0.0f;
        lock(axisElements) {
            return axisElements[axisIndex].Value;
        }
    }
    public int GetHatValue(int hatIndex) {
        // An out-of-range index returns -1, the same value hats hold before the first report.
        if(hatIndex < 0 || hatIndex >= hatCount) return -1;
        lock(hatValues) {
            return hatValues[hatIndex];
        }
    }

    /// <summary>
    /// Once disposed, the joystick reports itself as disconnected even if the base class still
    /// reports connected.
    /// </summary>
    public override bool IsConnected { get { return base.IsConnected && !disposed; } }

    public override bool Matches(HidJoystick other, bool strict) {
        if(!base.Matches(other, strict)) return false;
        // Only another joystick of this type that also passes the base criteria counts as a match.
        CustomHidJoystick other_ = other as CustomHidJoystick;
        if(other_ == null) return false; // different type
        return true;
    }

    public override void SetElementChangedDelegate(ElementChangedCallback callback) {
        elementChangedCallback = callback;
    }

    // The driver already holds every element's latest value, so this reads them all again.
    public override void UpdateValueOfAllElements() {
        OnReportParsed();
    }

    public override bool IsButtonPressureSensitive(int buttonIndex) {
        if(buttonIndex < 0 || buttonIndex >= buttonCount) return false;
        // Every valid button also returns false, so no button is ever reported as pressure
        // sensitive.
        return false;
    }

    public override void Update(UpdateLoopType updateLoop) {
        base.Update(updateLoop);

        // Selecting the loop makes Current refer to that loop's button data; gyroscopes are
        // advanced per loop as well, but accelerometers and touchpads are not updated here.
        lock(currentPolledDataSet)
        {
            currentPolledDataSet.SetUpdateLoop(updateLoop);
        }

        // update gyroscopes
        for(int i = 0; i < gyroscopeCount; i++) gyroscopeElements[i].Update(updateLoop);
    }

    public override void UpdateFinished() {
        base.UpdateFinished();
        // Clears the was-true-this-frame flags of the current loop's buttons once the frame has
        // been processed.
        lock(currentPolledDataSet) { currentPolledDataSet.Current.ClearWasTrueThisFrame(); }
    }

    public override ElementInfo Elements { get { return ElementInfo.Hid; } }
    public override InputSource Source { get { return (InputSource)49; } }
    public override int ButtonCount { get { return buttonCount; } }
    public override int AxisCount { get { return axisCount; } }
    public override int HatCount { get { return hatCount; } }
    public override bool SupportsVibration { get { return hidDevice.Driver.VibrationMotorCount > 0; } }
    public override int VibrationMotorCount { get { return hidDevice.Driver.VibrationMotorCount; } }
    /// <summary>
    /// stopOtherMotors is ignored; StopVibration sets each motor to 0 in turn.
    /// </summary>
    public override void SetVibration(int index, float power, bool stopOtherMotors) { hidDevice.Driver.SetVibration(index, power); }
    public override void StopVibration() { for(int i = 0; i < VibrationMotorCount; i++) SetVibration(i, 0f, false); }

    private float NormalizeAxisValue(int value) {
        if(value == 0) return 0.0f;
        // Sign times Abs restores the value, so this is value / 65535 clamped to [-1, 1]. For
        // example 32768 gives about 0.5, and -70000 clamps to -1.
        return MathTools.Clamp(MathTools.Abs(value) / 65535f * MathTools.Sign(value), -1f, 1f);
    }

    private void InitElements() {
        buttonCount = hidDevice.Driver.ButtonCount;
        axisCount = hidDevice.Driver.AxisCount;
        hatCount = hidDevice.Driver.HatCount;
        accelerometerCount = hidDevice.Driver.AccelerometerCount;
        gyroscopeCount = hidDevice.Driver.GyroscopeCount;
        touchpadCount = hidDevice.Driver.TouchpadCount;

        // One ButtonLoopSet is created for the configured update loop setting and the driver's
        // button count.
        currentPolledDataSet = new ButtonLoopSet(ReInput.UserData.ConfigVars.updateLoop, buttonCount);
        axisElements = new HidAxisElement[axisCount];
        hatElements = new HidHatElement[hatCount];
        hatValues = new int[hatCount];
        ArrayTools.Fill<int>(hatValues, -1);

        // These fields take the driver's own array references, so sensor elements are shared with
        // the driver.
        accelerometerElements = hidDevice.Driver.accelerometers;
        gyroscopeElements = hidDevice.Driver.gyroscopes;
        touchpadElements = hidDevice.Driver.touchpads;

        // A null driver entry leaves a null slot rather than throwing; the readers skip it.
        for(int i = 0; i < axisCount; i++) axisElements[i] = CreateAxisElement(hidDevice.Driver.axes[i]);
        for(int i = 0; i < hatCount; i++) hatElements[i] = CreateHatElement(hidDevice.Driver.hats[i]);
    }

    /// <summary>
    /// Each report writes every button's raw value and timestamp into the loop set and raises the
    /// callback for every button, whether or not it changed.
    /// </summary>
    private void ReadButtons() {
        if(buttonCount == 0) return;
        lock(currentPolledDataSet) {
            HIDButton[] buttons = hidDevice.Driver.buttons;
            for(int i = 0; i < buttonCount; i++) {
                currentPolledDataSet.SetValue(i, buttons[i].rawValue, buttons[i].timestamp);
                elementChangedCallback.ElementValueChanged_Button(this, i, buttons[i].rawValue ? 1 : 0);
            }
        }
    }

    private void ReadHats() {
        if(hatCount == 0) return;
        lock(hatValues) {
            for(int i = 0; i < hatCount; i++) {
                if(hatElements[i] == null) continue;
                // The driver's raw hat value becomes the element's RawValue, and the element's
                // HatAngle is what getters return.
                hatElements[i].RawValue = (uint)hidDevice.Driver.hats[i].rawValue;
                hatValues[i] = hatElements[i].HatAngle;
            }
        }
    }

    private void ReadAxes() {
        if(axisCount == 0) return;
        lock(axisElements) {
            for(int i = 0; i < axisCount; i++) {
                if(axisElements[i] == null) continue;
                // Only the raw value is stored here; conversion happens when GetAxisValue or
                // GetAxisRawValue reads Value.
                axisElements[i].RawValue = (uint)hidDevice.Driver.axes[i].rawValue;
            }
        }
    }

    private HidAxisElement CreateAxisElement(HIDAxis axis) {
        if((object)axis == null) return null;
        // Copies the driver axis's HID descriptor fields into the element; the last argument is
        // whether HidUsageClassifier treats the usage as a button.
        return new HidAxisElement(axis.reportId, axis.hidInfo.usagePage, axis.hidInfo.usage, axis.hidInfo.dataIndex, axis.hidInfo.bitSize, axis.hidInfo.logicalMin, axis.hidInfo.logicalMax, axis.hidInfo.physicalMin, axis.hidInfo.physicalMax, axis.hidInfo.units, axis.hidInfo.unitsExp, 0, HidUsageClassifier.IsButtonUsage(axis.hidInfo.usagePage, axis.hidInfo.usage));
    }

    private HidHatElement CreateHatElement(HIDHat hat) {
        if((object)hat == null) return null;
        return new HidHatElement(hat.reportId, hat.hidInfo.usagePage, hat.hidInfo.usage, hat.hidInfo.dataIndex, hat.hidInfo.bitSize, hat.hidInfo.logicalMin, hat.hidInfo.logicalMax, hat.hidInfo.physicalMin, hat.hidInfo.physicalMax, hat.hidInfo.units, hat.hidInfo.unitsExp, 0);
    }

    private void OnReportParsed() {
        // Buttons, axes and hats each take their own lock, so a reader may see one group updated
        // from a newer report than another.
        ReadButtons();
        ReadAxes();
        ReadHats();
    }

    ~CustomHidJoystick() {
        Dispose(false);
    }

    protected override void Dispose(bool disposing) {
        // The flag makes repeated Dispose calls, including the finalizer's Dispose(false), run the
        // base dispose only once.
        if(disposed) return;
        disposed = true;
        base.Dispose(disposing);
    }

    public static CustomHidJoystick Create(HidDevice hidDevice, HIDDeviceDriver driver, HidOutputReportHandler hidOutputReportHandler) {
        // Returns null for null arguments or any construction failure, so callers check for null
        // rather than catching.
        if(hidDevice == null || (object)driver == null) return null;
        try {
            return new CustomHidJoystick(hidDevice, driver, hidOutputReportHandler);
        } catch {
            return null;
        }
    }
}
