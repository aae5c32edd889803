/*
 * Builds and polls a joystick from a device handle through ioctl calls. Initialize reads the
 * device's capability bitmaps, creates buttons, absolute axes, relative axes, hat pairs and a
 * ball, and then fills per-code lookup maps. Each frame, Update sets the update loop on every
 * button, calls ReadEvents and sends vibration if a change is flagged; UpdateFinished then clears
 * the per-frame pressed flags. SetVibration and SetMotorLevels only write magnitudes into a shared
 * rumble record and raise VibrationChanged, so no output reaches the device until the next Update.
 * The absInfo and keyStateBuffer fields are scratch buffers reused by every read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.HID;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;

internal partial class DeviceFilter : DeviceMatcher,
    IDisposable, IDeviceUpdater, IJoystick {
    /// <summary>
    /// Size of the events array that Initialize allocates; eventsSize is this count times the
    /// marshalled event size.
    /// </summary>
    private const int EventBufferLength = 32;
    /// <summary>
    /// Axis index passed to SetAxisValue for the first axis of a hat; the second axis uses 1.
    /// </summary>
    private const int HatAxisX = 0;
    /// <summary>
    /// Inclusive upper bound of the absolute-axis scan; codes 16 to 23 inside it are taken as hat
    /// axes instead.
    /// </summary>
    private const int MaxAbsoluteAxisCode = 46;
    /// <summary>
    /// Set from the static counter in the constructor; SetJoystickId can replace it.
    /// </summary>
    private int joystickId;
    private bool initialized;
    private int buttonCount;
    private int axisCount;
    private int hatCount;
    private int ballCount;
    private AnalogKeyState[] axes;
    private ButtonInput[] buttons;
    private StickInput[] hats;
    private UnboundInput ball;
    private Dictionary<int, AnalogKeyState> axesByCode;
    private Dictionary<int, ButtonInput> buttonsByCode;
    private Dictionary<int, StickInput> hatsByCode;
    /// <summary>
    /// Cache for HasReceivedInput; once it is true, nothing shown sets it back to false.
    /// </summary>
    private bool hasReceivedInput;
    /// <summary>
    /// One shared scratch structure for every absolute-axis read, so each read overwrites the last
    /// one.
    /// </summary>
    private NativeAxis absInfo;
    /// <summary>
    /// Key-state bitmap with one bit per code; GetBit reads code / 8 for the byte and code % 8 for
    /// the bit.
    /// </summary>
    private NativeBuffer keyStateBuffer;
    private DeviceDescriptorLayouts.InputEvent[] events;
    private int eventsSize;
    private int eventSize;
    private NativeBuffer outputBuffer;
    private RumbleEffectBuffer vibrationRecord;
    private static int nextJoystickId;
    private bool disposed;

    /// <summary>
    /// False when initialization failed, and also when no buttons, axes or hats were found; a ball
    /// alone does not make the device ready.
    /// </summary>
    public bool IsReady {
        get {
            if (!initialized) return false;
            return HasElements ? true : false;
        }
    }

    public int ButtonCount {
        get { return buttonCount; }
    }

    public int AxisCount {
        get { return axisCount; }
    }

    public int HatCount {
        get { return hatCount; }
    }

    public int BallCount {
        get { return ballCount; }
    }

    public AnalogKeyState[] Axes {
        get { return axes; }
    }

    public ButtonInput[] Buttons {
        get { return buttons; }
    }

    public StickInput[] Hats {
        get { return hats; }
    }

    public UnboundInput Ball {
        get { return ball; }
    }
    
    public override InputKind DeviceKind {
        get { return InputKind.Unknown; }
    }

    /// <summary>
    /// Each read returns the current value and then increments it, so the first instance gets 0,
    /// the next 1, and so on.
    /// </summary>
    private static int NextJoystickId {
        get { return nextJoystickId++; }
    }
    
    public DeviceFilter(DeviceBinding deviceInfo) : base (deviceInfo) {
        joystickId = NextJoystickId;
    }

    protected override void Initialize() {
        absInfo = new NativeAxis();
        keyStateBuffer = new NativeBuffer(768);

        events = new DeviceDescriptorLayouts.InputEvent[EventBufferLength];
        eventsSize = events.Length * Marshal.SizeOf(typeof(DeviceDescriptorLayouts.InputEvent));

        // Data packet size
        eventSize = Marshal.SizeOf(typeof(DeviceDescriptorLayouts.InputEvent));

        InitializeElements();
        // On this early return the code maps and the vibration objects stay null.
        if (!IsReady) return;

        // Create maps
        if (buttonCount > 0) {
            buttonsByCode = new Dictionary<int, ButtonInput>();
            for (int i = 0; i < buttonCount; i++) {
                buttonsByCode.Add(buttons[i].Code, buttons[i]);
            }
        }
        if (axisCount > 0) {
            axesByCode = new Dictionary<int, AnalogKeyState>();
            for (int i = 0; i < axisCount; i++) {
                // Relative axes are keyed by the complement of their code, so an absolute and a
                // relative axis of one code number each keep their own entry.
                axesByCode.Add(axes[i].Info.IsAbsolute ? axes[i].Code : ~axes[i].Code, axes[i]);
            }
        }
        if (hatCount > 0) {
            hatsByCode = new Dictionary<int, StickInput>();
            for (int i = 0; i < hatCount; i++) {
                hatsByCode.Add(hats[i].Code, hats[i]);
            }
        }

        // Create vibration data buffer if supported
        if (SupportsVibration) {
            vibrationRecord = new RumbleEffectBuffer();
            // Sized to hold exactly one input event, which PlayEffect fills and writes.
            outputBuffer = new NativeBuffer(Marshal.SizeOf(typeof(DeviceDescriptorLayouts.InputEvent)));
        }
    }

    public override void Update(UpdateLoopType updateLoop) {
        for (int i = 0; i < buttonCount; i++) {
            buttons[i].ChangeUpdateLoop(updateLoop);
        }
        ReadEvents();
        // The flag is cleared even when SendVibration returns early because the handle is not
        // writable, so that change is not retried.
        if (VibrationChanged) {
            SendVibration();
            VibrationChanged = false;
        }
    }

    public override void UpdateFinished() {
        for (int i = 0; i < buttonCount; i++) {
            // Runs after the frame's update, so pressed-this-frame state lasts exactly one frame.
            buttons[i].ResetPressedThisFrame();
        }
    }

    /// <summary>
    /// The range and support checks return before vibrationRecord is touched, which matters because
    /// it is created only when SupportsVibration is true.
    /// </summary>
    public override void SetVibration(int motorIndex, float motorLevel, bool isImmediate) {
        if (motorIndex < 0) return;
        // Valid motor indices run from 0 to VibrationMotorCount minus 1.
        if (motorIndex >= VibrationMotorCount) return;
        if (!SupportsVibration) return; // vibration not supported

        // Immediate mode zeroes both magnitudes first, so only the given motor keeps a level;
        // otherwise the other motor keeps its previous level.
        if (isImmediate) {
            vibrationRecord.WeakMagnitude = 0;
            vibrationRecord.StrongMagnitude = 0;
        }

        // Clamp, then scale: 0.5 gives 32767.5, which the cast truncates to 32767; 2.0 gives
        // 65535; a negative level gives 0.
        ushort rumble = (ushort)(MathTools.Clamp01(motorLevel) * 65535f);
        // Index 0 is the strong motor and index 1 the weak one; any other in-range index changes
        // nothing but still raises the flag.
        switch (motorIndex) {
            case 0: {
                    vibrationRecord.StrongMagnitude = rumble;
                    break;
                }
            case 1: {
                    vibrationRecord.WeakMagnitude = rumble;
                    break;
                }
        }
        VibrationChanged = true; // flag an output update
    }

    /// <summary>
    /// Sets both magnitudes in one call without range checks, then leaves sending to the next
    /// Update.
    /// </summary>
    public void SetMotorLevels(float motor1, float motor2) {
        if (!SupportsVibration) return; // vibration not supported
        // motor1 drives the field used by index 0 in SetVibration, and motor2 drives the field
        // used by index 1.
        vibrationRecord.StrongMagnitude = (ushort)(MathTools.Clamp01(motor1) * 65535f);
        vibrationRecord.WeakMagnitude = (ushort)(MathTools.Clamp01(motor2) * 65535f);
        VibrationChanged = true; // flag an output update
    }

    public override void StopVibration() {
        // Goes through SetMotorLevels, so the zero levels reach the device only on the next
        // Update.
        SetMotorLevels(0f, 0f);
    }

    private void SendVibration() {
        if (!IsWritable) return;
        // The effect is uploaded before the play write that refers to its id.
        UploadEffect(vibrationRecord);
        PlayEffect(vibrationRecord);
    }

    private void UploadEffect(EffectBuffer record) {
        if (record == null) return;
        IoctlNative.InvokeIoctl(Handle, (ulong)DeviceDescriptorLayouts.UploadEffectRequest(), (IntPtr)(NativeBuffer)record);
    }

    /// <summary>
    /// Builds an input event in place: the type goes at TimeVal.Size, the code (the effect id) two
    /// bytes later, and the value two bytes after that.
    /// </summary>
    private void PlayEffect(EffectBuffer record) {
        // The fields are written after the leading timestamp. Its bytes are left as they are.
        int offset = NativeStructs.TimeVal.Size;
        outputBuffer.Write(DeviceDescriptorLayouts.EvFf, offset);
        offset += sizeof(ushort);

        outputBuffer.Write((ushort)record.Id, offset);
        offset += sizeof(ushort);

        // A value of 1 asks the device to play the uploaded effect.
        outputBuffer.Write(1, offset);

        PosixIo.Write(Handle, (IntPtr)outputBuffer, outputBuffer.Length);
    }

    public int JoystickId {
        get { return joystickId; }
    }

    // Active device

    public bool HasElements {
        // Only buttons, axes and hats count here; the ball is ignored.
        get {
            if (buttonCount > 0) return true;
            if (axisCount > 0) return true;
            if (hatCount > 0) return true;
            return false;
        }
    }

    public InputSource SourceType {
        get { return InputSource.Linux; }
    }

    public bool HasReceivedInput {
        // Scans buttons, then axes, then hats, and stops at the first element that has received
        // input; the ball is not checked.
        get {
            if (hasReceivedInput) return true;
            for (int i = 0; i < buttonCount; i++) {
                if (buttons[i].HasReceivedInput) {
                    hasReceivedInput = true;
                    return true;
                }
            }
            for (int i = 0; i < axisCount; i++) {
                if (axes[i].HasReceivedInput) {
                    hasReceivedInput = true;
                    return true;
                }
            }
            for (int i = 0; i < hatCount; i++) {
                if (hats[i].HasReceivedInput) {
                    hasReceivedInput = true;
                    return true;
                }
            }
            return false;
        }
    }

    public void SetJoystickId(int id) {
        joystickId = id;
    }

    public float GetAxisValue(int index) {
        // An out-of-range index returns 0f instead of throwing; the other getters below use 0,
        // false and -1 the same way.
        if (index < 0 || index >= axisCount) return 0f;
        return axes[index].NormalizedValue;
    }

    public int GetAxisRawValue(int index) {
        if (index < 0 || index >= axisCount) return 0;
        return axes[index].CurrentValue;
    }

    public bool GetButtonValue(int index) {
        if (index < 0 || index >= buttonCount) return false;
        return buttons[index].IsPressed;
    }

    public int GetHatValue(int index) {
        if (index < 0 || index >= hatCount) return -1;
        return hats[index].Angle;
    }

    // Initialize

    private void InitializeElements() {
        // Get elements data for parsing
        int keyWordCount = WordSizeInfo.WordCountFor(DeviceDescriptorLayouts.KeyMax);
        // Each bitmap is sized in native words: the word count needed for the highest code, times
        // the word size.
        int absWordCount = WordSizeInfo.WordCountFor(DeviceDescriptorLayouts.AbsMax);
        int relWordCount = WordSizeInfo.WordCountFor(DeviceDescriptorLayouts.RelMax);
        int keyBitsSize = keyWordCount * WordSizeInfo.NativeWordSize;
        int absBitsSize = absWordCount * WordSizeInfo.NativeWordSize;
        int relBitsSize = relWordCount * WordSizeInfo.NativeWordSize;
        // All three unmanaged buffers are freed in the finally block below, whether the queries
        // succeed or throw.
        IntPtr keyBitsBuf = Marshal.AllocHGlobal(keyBitsSize);
        IntPtr absBitsBuf = Marshal.AllocHGlobal(absBitsSize);
        IntPtr relBitsBuf = Marshal.AllocHGlobal(relBitsSize);

        // Create elements data lists
        List<AnalogKeyState> axisList = new List<AnalogKeyState>();
        List<ButtonInput> buttonList = new List<ButtonInput>();
        List<StickInput> hatList = new List<StickInput>();

        // Loads the current key state before the scan so that each new button starts from the
        // device's actual pressed bit.
        ReadKeyState(keyStateBuffer);
        try {
            // All three capability queries must return a non-negative result; otherwise no element
            // is built and initialized stays false.
            if (IoctlNative.InvokeIoctl(Handle, (ulong)DeviceDescriptorLayouts.GetBitRequest(DeviceDescriptorLayouts.EvKey, keyBitsSize), keyBitsBuf) >= 0 &&
                IoctlNative.InvokeIoctl(Handle, (ulong)DeviceDescriptorLayouts.GetBitRequest(DeviceDescriptorLayouts.EvAbs, absBitsSize), absBitsBuf) >= 0 &&
                IoctlNative.InvokeIoctl(Handle, (ulong)DeviceDescriptorLayouts.GetBitRequest(DeviceDescriptorLayouts.EvRel, relBitsSize), relBitsBuf) >= 0) {
                // Buttons
                for (int code = DeviceDescriptorLayouts.BtnJoystick; code <= DeviceDescriptorLayouts.KeyMax; code++) {
                    // Buttons are added in this order: the joystick range, then the misc range,
                    // then codes 0 to 255. That order decides the index used by GetButtonValue.
                    if (WordSizeInfo.IsBitSet(code, keyBitsBuf)) {
                        buttonList.Add(new ButtonInput(code, GetBit(code, keyStateBuffer)));
                    }
                }
                for (int code = DeviceDescriptorLayouts.BtnMisc; code < DeviceDescriptorLayouts.BtnJoystick; code++) {
                    if (WordSizeInfo.IsBitSet(code, keyBitsBuf)) {
                        buttonList.Add(new ButtonInput(code, GetBit(code, keyStateBuffer)));
                    }
                }
                for (int code = 0; code < 256; code++) {
                    if (WordSizeInfo.IsBitSet(code, keyBitsBuf)) {
                        buttonList.Add(new ButtonInput(code, GetBit(code, keyStateBuffer)));
                    }
                }

                // Absolute axes, skipping the hat switch range
                for (int code = 0; code <= MaxAbsoluteAxisCode; code++) {
                    // Codes 16 to 23 are skipped here because the hat loop below builds them as
                    // pairs.
                    if (code >= 16 && code <= 23) continue;
                    // An axis is added only when its capability bit is set and its info read
                    // succeeds.
                    if (!WordSizeInfo.IsBitSet(code, absBitsBuf) || !ReadAbsInfo(code, absInfo)) continue;
                    axisList.Add(AnalogKeyState.CreateFromInfo(code, (AxisData)absInfo));
                }

                // Relative axes
                for (int code = 0; code <= DeviceDescriptorLayouts.RelMax; code++) {
                    if (WordSizeInfo.IsBitSet(code, relBitsBuf)) {
                        // Each relative code goes through CreateAxis, which decides between the
                        // special-device relative form and CreateAbsolute.
                        axisList.Add(CreateAxis(code));
                    }
                }

                // Hat switches
                for (int code = 16; code <= 23; code += 2) {
                    // The pairs are 16/17, 18/19, 20/21 and 22/23. A pair is used if either bit is
                    // set, but both info reads must succeed.
                    if (!WordSizeInfo.IsBitSet(code, absBitsBuf) &&
                        !WordSizeInfo.IsBitSet(code + 1, absBitsBuf)) continue;
                    if (!ReadAbsInfo(code, absInfo)) continue;
                    // xData is built from absInfo before the second ReadAbsInfo overwrites that
                    // shared structure.
                    AxisData xData = new AxisData((IntPtr)absInfo);
                    if (!ReadAbsInfo(code + 1, absInfo)) continue;
                    hatList.Add(new StickInput(code, code + 1, xData, (AxisData)absInfo));
                }

                // Bit 0 or 1 of the relative set creates the ball, which also makes ballCount 1.
                if (WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.RelX, relBitsBuf) ||
                    WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.RelY, relBitsBuf)) {
                    ball = new UnboundInput();
                }

                // Set only inside the success branch, so a failed query leaves IsReady false.
                initialized = true;
            }
        } finally {
            // Free my data
            if (keyBitsBuf != IntPtr.Zero) Marshal.FreeHGlobal(keyBitsBuf);
            if (absBitsBuf != IntPtr.Zero) Marshal.FreeHGlobal(absBitsBuf);
            if (relBitsBuf != IntPtr.Zero) Marshal.FreeHGlobal(relBitsBuf);
        }

        // Convert lists to static arrays
        buttons = buttonList.ToArray();
        // Arrays are built even after a failure. They are then empty, so the counts are zero and
        // the loops elsewhere never see null arrays.
        axes = axisList.ToArray();
        hats = hatList.ToArray();

        // Set counts
        buttonCount = buttons.Length;
        axisCount = axes.Length;
        hatCount = hats.Length;
        ballCount = ball != null ? 1 : 0;
    }

    // GetData

    private void ReadState() {
        // A single timestamp is shared by every value written in this pass.
        float updateTime = ReInput.realTime;
        for (int i = 0; i < axisCount; i++) {
            // Relative axes are skipped; only absolute axes are polled here.
            if (!axes[i].Info.IsAbsolute) continue;
            if (ReadAbsInfo(axes[i].Code, absInfo)) {
                absInfo.LoadFromNative();
                axes[i].SetValue(absInfo.Value, updateTime);
            }
        }
        for (int i = 0; i < hatCount; i++) {
            if (ReadAbsInfo(hats[i].Code, absInfo)) {
                absInfo.LoadFromNative();
                hats[i].SetAxisValue(absInfo.Value, HatAxisX, updateTime);
            }
            // The second hat axis is read through YKeyCode and written at axis index 1.
            if (ReadAbsInfo(hats[i].YKeyCode, absInfo)) {
                hats[i].SetAxisValue(absInfo.Value, 1, updateTime);
            }
        }

        // The key bitmap is refreshed once per pass, and then each button takes its own bit from
        // it.
        ReadKeyState(keyStateBuffer);
        for (int i = 0; i < buttonCount; i++) {
            buttons[i].SetRawValue(GetBit(buttons[i].Code, keyStateBuffer), updateTime);
        }
    }

    private bool ReadAbsInfo(int code, NativeAxis info) {
        int result = IoctlNative.InvokeIoctl(Handle, (ulong)DeviceDescriptorLayouts.GetAbsRequest(code), (IntPtr)info);
        // The info is loaded even when the read fails. Only a non-negative result counts as
        // success.
        info.LoadFromNative();
        return result >= 0;
    }

    private bool ReadKeyState(NativeBuffer buffer) {
        // The buffer's full length is passed as the size in the request.
        int bytesRead = IoctlNative.InvokeIoctl(Handle, (ulong)DeviceDescriptorLayouts.GetKeyStateRequest(buffer.Length), (IntPtr)buffer);
        if (bytesRead < 0) return false; // error
        return true;
    }

    private int GetBit(int code, NativeBuffer buffer) {
        int byteIndex = code / 8;
        int bitIndex = code % 8;
        // In C#, << binds tighter than &, so the mask is built first. For example, code 35 gives
        // byte 4, bit 3.
        return (buffer[byteIndex] & 1 << bitIndex) > 0 ? 1 : 0;
    }

    private AnalogKeyState CreateAxis(int code) {
        // The range conversion applies only to listed special devices and only to relative codes 0
        // to 15; every other code goes to CreateAbsolute.
        if (SpecialDevices.RequiresRelativeToAbsoluteAxisConversion((ushort)VendorId, (ushort)ProductId, null) &&
            code >= 0 && code <= 15) {
            float timeout = SpecialDevices.GetRelativeToAbsoluteAxisEventTimeout((ushort)VendorId, (ushort)ProductId, null);
            int min, max, center;

            // The min, max and center values come from the special-device table and are combined
            // with the timeout into the axis range.
            SpecialDevices.GetRelativeAxisRanges((ushort)VendorId, (ushort)ProductId, out min, out max, out center);

            return AnalogKeyState.CreateRelative(code, new RangeConfig(min, max, center, timeout));
        }

        return AnalogKeyState.CreateAbsolute(code);
    }

    // IDisposable

    ~DeviceFilter() {
        // A finalizer passes false, so base.Dispose receives disposing as false.
        Dispose(false);
    }

    protected override void Dispose(bool disposing) {
        // The disposed flag makes repeated calls do nothing, so base.Dispose runs at most once
        // through this override.
        if (disposed) return; // already disposed
        base.Dispose(disposing);
        disposed = true;
    }

    public void GetHatDebugData(int index, out string xDescription, out string yDescription) {
        // The outputs stay null when the index is out of range.
        xDescription = null;
        yDescription = null;

        if (index < 0) return;
        if (index >= hatCount) return;
        hats[index].Describe(out xDescription, out yDescription);
    }

    public static bool IsSupportedSpecialDevice(ushort vendorId, ushort productId) {
        // A static check, so it can run before any instance exists.
        return SpecialDevices.IsSupportedSpecialDevice(vendorId, productId, null);
    }
}
