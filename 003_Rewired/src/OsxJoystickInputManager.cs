/*
 * Bridges macOS HID joysticks into Rewired: a HidManager reports device attach, detach and element
 * changes, and each device is wrapped in an OsxJoystick that turns raw stick, button and hat
 * values into the mapped axis and button values Rewired reads. Element callbacks are queued as
 * pooled PendingEvent objects while acceptingEvents is set, then applied during Update. An attach
 * or detach clears the queue, stops accepting events and marks the device list for a check on the
 * next Update. A rebuild wraps every current device afresh, carries ids and state over from
 * matching previous wrappers or from the JoystickRegistry, then raises disconnect and connect
 * events. Each Update runs in a fixed order: device check, HidManager sync, loop set switch,
 * queued events, per-joystick polling and mapping, end-of-frame button clearing, and the sleep
 * helper.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Platform input manager Rewired queries for joystick data; deviceCount and the per-id data
/// delegate reflect only the joysticks list as last rebuilt by RefreshJoysticks.
/// </summary>
internal class OsxJoystickInputManager : Rewired.PlatformInputManager {
    public const bool CaptureHardwareEvents = false;
    public const bool SkipLegacyPolling = true;

    /// <summary>
    /// Wraps one HidJoystick. Its state arrives by two routes: Generic devices receive pushed stick
    /// events through ApplyStickValue into sticks, while Hid devices are polled each Update into
    /// axisRawValues, hatValues and buttons. The hardware map then projects those raw values onto
    /// axisValues and buttonStates, whose sizes come from the map rather than the device.
    /// </summary>
    private class OsxJoystick : IDisposable, Rewired.Interfaces.IInputManagerJoystick, Rewired.Interfaces.IInputManagerJoystickPublic {
        /// <summary>
        /// Minimum absolute change of a mapped axis value that counts as new input for waking the
        /// sleep helper; 0.50 to 0.52 wakes it, 0.500 to 0.505 does not.
        /// </summary>
        private const float AxisChangeThreshold = 0.01f;

        /// <summary>
        /// Both ids start at -1, meaning unassigned; AssignIds and the match passes test
        /// inputManagerId &gt;= 0 to skip wrappers that already have one.
        /// </summary>
        private int rewiredIdValue;
        private int inputManagerIdValue;
        /// <summary>
        /// Set from the device's DeviceIndex and exposed through systemId.
        /// </summary>
        private int systemIdValue;

        /// <summary>
        /// Position of the device in the list it was built from; AssignIds sorts by this before
        /// matching, so matching follows device order.
        /// </summary>
        public readonly int hardwareIndex;
        /// <summary>
        /// Taken from the hardware map; Guid.Empty flags the controller as unknown, which turns on
        /// the synthetic hats from CreateUnknownControllerHats.
        /// </summary>
        public Guid controllerGuid;
        public string controllerName;
        public readonly HidJoystick hardwareJoystick;
        /// <summary>
        /// Nonzero only for Generic devices; Hid devices have no sticks and use the raw arrays
        /// instead.
        /// </summary>
        public readonly int hardwareStickCount;
        /// <summary>
        /// axisCount and buttonCount start as the device's counts, but a successful LoadHardwareMap
        /// replaces them with the map's counts, so they may differ from the hardware counts below,
        /// which keep the device values.
        /// </summary>
        public int axisCount;
        public int buttonCount;
        public readonly int hardwareAxisCount;
        public readonly int hardwareButtonCount;
        public readonly int hardwareHatCount;
        /// <summary>
        /// Raw per-element arrays filled by PollDevice for Hid devices; for Generic devices both
        /// are empty.
        /// </summary>
        public readonly float[] axisRawValues;
        public readonly int[] hatValues;
        /// <summary>
        /// Indexed by hardware button number and sized by hardwareButtonCount.
        /// </summary>
        public readonly ButtonState[] buttons;
        public readonly AxisState[] sticks;
        /// <summary>
        /// Indexed by mapped button number and sized by the map's buttonCount; UpdateButtons writes
        /// the values and FillData reads them.
        /// </summary>
        public readonly ButtonPressureState[] buttonStates;
        /// <summary>
        /// Mapped axis values, sized by the map's axisCount and filled by UpdateAxes.
        /// </summary>
        public readonly float[] axisValues;

        /// <summary>
        /// Latches true for an axis once it reports any nonzero value and is not reset in this
        /// class; FillData passes it on as axisHasBeenPressedOSXLinux.
        /// </summary>
        private readonly bool[] axisPressed;

        /// <summary>
        /// Resolved once in the constructor through getHardwareMap; its platform decides whether
        /// the OSX or the InternalDriver mapping path runs.
        /// </summary>
        private Rewired.HardwareJoystickMap_InputManager hardwareMap;
        private Func<Rewired.BridgedControllerHWInfo, Rewired.HardwareJoystickMap_InputManager> getHardwareMap;

        /// <summary>
        /// Called at most once per frame when mapped input changes; the manager passes the sleep
        /// helper's HadInput.
        /// </summary>
        private readonly Action wakeSystem;
        private bool isUnknownController;
        /// <summary>
        /// Latches true on the first nonzero mapped axis or pressed mapped button.
        /// </summary>
        private bool hasReceivedInput;
        /// <summary>
        /// Frame of the last wake call, shared by the axis and button passes, so one joystick wakes
        /// the system at most once per absFrame.
        /// </summary>
        private uint lastPollFrame;
        /// <summary>
        /// Set by Dispose; it makes IsActive false, and the methods that check IsActive then return
        /// early.
        /// </summary>
        private bool disposed;

        [Rewired.CustomObfuscation(rename=false)]
        public int rewiredId {
            get {
                return rewiredIdValue;
            }
            set {
                rewiredIdValue = value;
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public int inputManagerId {
            get {
                return inputManagerIdValue;
            }
            set {
                inputManagerIdValue = value;
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public string name {
            get {
                // Falls back to the device's product name when the map reports exactly the name
                // "Unknown Controller".
                return controllerName != "Unknown Controller"
                    ? controllerName
                    : hardwareJoystick.ProductName;
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public long? systemId {
            get {
                // Never null here; it wraps the device index taken in the constructor.
                return (long)systemIdValue;
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public int unityId {
            get {
                return 0;
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public Guid instanceGuid {
            get {
                // Returns Guid.Empty once the device is disconnected or this wrapper is disposed.
                return (IsActive) ? hardwareJoystick.InstanceGuid : Guid.Empty;
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public Guid persistentGuid {
            get {
                // Same value as instanceGuid, including Guid.Empty when inactive.
                return this.instanceGuid;
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public Rewired.Controller.Extension extension {
            get {
                // Null when inactive.
                return IsActive ? hardwareJoystick.ControllerExtension : null;
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public void SetVibration(float amount, int motorIndex) {
            // Ignored when inactive or when the device reports no vibration support; the device
            // call takes the motor index first and the amount second.
            if(!IsActive || hardwareJoystick == null || !hardwareJoystick.SupportsVibration) return;
            hardwareJoystick.SetVibration(motorIndex, amount, false);
        }

        [Rewired.CustomObfuscation(rename=false)]
        public void StopVibration() {
            if(!IsActive || hardwareJoystick == null || !hardwareJoystick.SupportsVibration) return;
            hardwareJoystick.StopVibration();
        }

        /// <summary>
        /// Field order matters: LoadHardwareMap calls ToHWInfo, which reads hardwareJoystick, the
        /// hardware counts and IsActive, so those are set first, and the arrays sized by axisCount
        /// and buttonCount are allocated after it because it replaces those counts. If the device
        /// is not connected at construction, ToHWInfo returns null and getHardwareMap receives that
        /// null.
        /// </summary>
        public OsxJoystick(HidJoystick joystick, int hardwareIndex, Func<Rewired.BridgedControllerHWInfo, Rewired.HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager, Action wakeSystemDelegate) {
            // Set values
            this.hardwareJoystick = joystick;
            this.getHardwareMap = getHardwareJoystickMap_InputManager;
            this.wakeSystem = wakeSystemDelegate;
            // The cast relies on Generic element devices being GenericHidJoystick instances; every
            // other kind gets zero sticks.
            this.hardwareStickCount = joystick.Elements == ElementInfo.Generic ? (joystick as GenericHidJoystick).StickCount : 0;
            this.axisCount = joystick.AxisCount;
            this.buttonCount = joystick.ButtonCount;
            this.hardwareAxisCount = this.axisCount;
            this.hardwareButtonCount = this.buttonCount;
            this.hardwareHatCount = joystick.HatCount;
            // -1 marks both ids as unassigned until AssignIds runs.
            this.inputManagerIdValue = -1;
            this.rewiredIdValue = -1;
            this.systemIdValue = joystick.DeviceIndex;
            this.hardwareIndex = hardwareIndex;

            // Get the hardware map
            this.LoadHardwareMap();
            // Name and type guid come from the map, not from the device.
            this.controllerGuid = this.hardwareMap.hardwareMapIdentifier.guid;
            this.controllerName = this.hardwareMap.controllerName;
            this.isUnknownController = this.controllerGuid == Guid.Empty;

            // Setup buttons and axes
            this.sticks = new AxisState[this.hardwareStickCount];
            // Generic devices get one AxisState per stick and empty raw arrays because their
            // values arrive as events; Hid devices get raw arrays sized by the hardware counts
            // because PollDevice reads them each frame; any other element kind throws
            // NotSupportedException.
            switch(joystick.Elements) {
                case ElementInfo.Generic:
                    for(int i = 0; i < this.hardwareStickCount; i++) {
                        this.sticks[i] = new AxisState((joystick as GenericHidJoystick).GetStick(i));
                    }
                    this.axisRawValues = new float[0];
                    this.hatValues = new int[0];
                    Rewired.Utils.ArrayTools.Fill<float>(this.axisRawValues, -1.0f);
                    break;
                case ElementInfo.Hid:
                    this.axisRawValues = new float[this.hardwareAxisCount];
                    this.hatValues = new int[this.hardwareHatCount];
                    break;
                default:
                    throw new System.NotSupportedException();
            }
            // Buttons are sized by the hardware count and button states by the map's count;
            // pressure sensitivity is asked from the device per hardware button, and per mapped
            // button through the map.
            this.buttons = this.CreateButtons(this.hardwareButtonCount);
            this.buttonStates = this.CreateButtonStates(this.buttonCount);
            this.axisValues = new float[this.axisCount];
            this.axisPressed = new bool[this.axisCount];

            // Calibrate axes that require calibration
            this.CalibrateAxes();
        }

        /// <summary>
        /// True only while not disposed, the device reference is set and the device reports itself
        /// connected.
        /// </summary>
        public bool IsActive {
            get {
                return !this.disposed && this.hardwareJoystick != null && this.hardwareJoystick.IsConnected;
            }
        }

        /// <summary>
        /// Returns 0 or 2: 0 when this wrapper is inactive or the devices do not match at the given
        /// strictness, 2 when the rewired ids are equal or the devices match. Equal rewired ids
        /// skip the hardware comparison.
        /// </summary>
        public int IsSameAs(OsxJoystick other, bool strict) {
            if(!this.IsActive) return 0;
            if(other.rewiredIdValue == this.rewiredIdValue) return 2;
            if(!other.hardwareJoystick.Matches(this.hardwareJoystick, strict)) return 0;
            return 2;
        }

        // Called when a native input event sets a hardware value to a new value
        public void ApplyStickValue(OsxJoystickInputManager.StickEventKind kind, int stickIndex, int elementIndex, int value, float timestamp) {
            // Events reaching an inactive wrapper are dropped without effect.
            if(!this.IsActive) return;
            // Button events are routed through SetButtonValue with timed set to true, so the
            // timestamp of the native event reaches the button's loop set. Buttons belong to no
            // stick, so this comes before the stick index check.
            if(kind == StickEventKind.ButtonValue) {
                this.SetButtonValue(elementIndex, value, timestamp);
                return;
            }
            // Stick events need a valid stick; an out-of-range index throws, and the exception
            // leaves ProcessPendingEvents with the remaining events still queued.
            if(stickIndex < 0 || stickIndex >= this.hardwareStickCount) throw new System.ArgumentOutOfRangeException("stickIndex"); // no stick with this index
            // AxisState is a class, so the writes below update the stored stick directly.
            AxisState stick = this.sticks[stickIndex];
            switch(kind) {
                case StickEventKind.XAxisValue:
                    if(!stick.hasXAxis) throw new Exception("Stick " + stickIndex + " has no X-Axis but a value was assigned to it!");
                    // The raw integer is stored as is; NormalizeAxis converts it when the mapping
                    // reads it.
                    stick.xAxis = new AxisSample(value, timestamp);
                    return;
                case StickEventKind.YAxisValue:
                    if(!stick.hasYAxis) throw new Exception("Stick " + stickIndex + " has no Y-Axis but a value was assigned to it!");
                    stick.yAxis = new AxisSample(value, timestamp);
                    return;
                case StickEventKind.AxisValue:
                    // Other axes and hats check elementIndex inside AxisState and throw when it is
                    // out of range.
                    stick.SetOtherAxis(elementIndex, value, timestamp);
                    return;
                case StickEventKind.HatValue:
                    stick.SetHat(elementIndex, value, timestamp);
                    return;
                default: throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Records the press through the button's loop set with the event timestamp, unlike
        /// PollDevice, which writes the current state untimed.
        /// </summary>
        private void SetButtonValue(int hardwareButtonIndex, int value, float timestamp) {
            if(!this.IsActive) return;
            // Throws for an index outside the hardware button range.
            if(hardwareButtonIndex < 0 || hardwareButtonIndex >= this.hardwareButtonCount) throw new System.ArgumentOutOfRangeException("hardwareButtonIndex");
            this.buttons[hardwareButtonIndex].SetValue(value, timestamp, true);
        }

        /// <summary>
        /// Used when a new wrapper is matched to a previous one for the same device: it takes over
        /// both ids and all recorded values, so a rebuild of the device list does not reset held
        /// buttons or the pressed and received-input latches. Each array is copied only up to the
        /// shorter length, so differently sized wrappers leave extra slots untouched.
        /// </summary>
        public void CopyStateFrom(OsxJoystickInputManager.OsxJoystick other) {
            // Does nothing when this wrapper is inactive or other is null.
            if(!this.IsActive) return;
            if(other == null) return;

            // Copy the ids from the passed object
            this.inputManagerIdValue = other.inputManagerIdValue;
            this.rewiredIdValue = other.rewiredIdValue;

            // Copy values
            for(int i = 0; i < Rewired.Utils.MathTools.Min(this.buttons.Length, other.buttons.Length); i++) {
                this.buttons[i].CopyFrom(other.buttons[i]);
            }
            for(int i = 0; i < Rewired.Utils.MathTools.Min(this.sticks.Length, other.sticks.Length); i++) {
                this.sticks[i].CopyFrom(other.sticks[i]);
            }
            for(int i = 0; i < Rewired.Utils.MathTools.Min(this.axisRawValues.Length, other.axisRawValues.Length); i++) {
                this.axisRawValues[i] = other.axisRawValues[i];
            }
            for(int i = 0; i < Rewired.Utils.MathTools.Min(this.hatValues.Length, other.hatValues.Length); i++) {
                this.hatValues[i] = other.hatValues[i];
            }
            for(int i = 0; i < Rewired.Utils.MathTools.Min(this.buttonStates.Length, other.buttonStates.Length); i++) {
                this.buttonStates[i].CopyFrom(other.buttonStates[i]);
            }
            for(int i = 0; i < Rewired.Utils.MathTools.Min(this.axisValues.Length, other.axisValues.Length); i++) {
                this.axisValues[i] = other.axisValues[i];
            }
            for(int i = 0; i < Rewired.Utils.MathTools.Min(this.axisPressed.Length, other.axisPressed.Length); i++) {
                this.axisPressed[i] = other.axisPressed[i];
            }
            this.hasReceivedInput = other.hasReceivedInput;
        }

        /// <summary>
        /// Switches every hardware button's loop set to the update loop now running; the manager
        /// calls this before applying queued events in the same Update.
        /// </summary>
        public void UpdateDataSets(Rewired.UpdateLoopType updateLoop) {
            if(!this.IsActive) return;
            for(int i = 0; i < this.hardwareButtonCount; i++) {
                if(this.buttons[i] == null) continue;
                this.buttons[i].SetUpdateLoop(updateLoop);
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public void Update() {
            // The device update comes first, Hid devices are then polled into the raw arrays, and
            // axes are mapped before buttons; the axis pass may set lastPollFrame, which then
            // keeps the button pass from waking the system again that frame.
            if(!this.IsActive) return;
            this.hardwareJoystick.Update();
            if(this.hardwareJoystick.Elements == ElementInfo.Hid) this.PollDevice();
            this.UpdateAxes();
            this.UpdateButtons();
        }

        /// <summary>
        /// Called after all joysticks have updated; it lets the device finish the frame and clears
        /// each button's per-frame flag.
        /// </summary>
        public void FinishUpdate() {
            if(!this.IsActive) return;
            this.hardwareJoystick.UpdateFinished();
            for(int i = 0; i < this.hardwareButtonCount; i++) {
                if(this.buttons[i] == null) continue;
                this.buttons[i].FinishUpdate();
            }
        }

        [Rewired.CustomObfuscation(rename=false)]
        public void FillData(Rewired.ControllerDataUpdater dataUpdater) {
            // Both counts must equal the data object's counts or it throws. Pressure-sensitive
            // buttons fill buttonPressureValues and the others fill buttonValues with value > 0;
            // hasReceivedInput is only ever set to true here, never cleared.
            if(!IsActive) return;
            if(this.axisCount != dataUpdater.axisCount) throw new System.Exception("This controller signature does not match the data object!");
            if(this.buttonCount != dataUpdater.buttonCount) throw new System.Exception("This controller signature does not match the data object!");
            for(int i = 0; i < this.axisCount; i++) {
                dataUpdater.axisValues[i] = this.axisValues[i];
                dataUpdater.axisHasBeenPressedOSXLinux[i] = this.axisPressed[i];
            }
            for(int i = 0; i < this.buttonCount; i++) {
                if(this.buttonStates[i].isPressureSensitive) dataUpdater.buttonPressureValues[i] = this.buttonStates[i].value;
                else dataUpdater.buttonValues[i] = this.buttonStates[i].value > 0.0f;
            }
            if(this.hasReceivedInput) dataUpdater.hasReceivedInput = true;
        }

        /// <summary>
        /// Returns null when inactive; for a device disconnected at construction, that null is what
        /// getHardwareMap receives.
        /// </summary>
        public Rewired.BridgedControllerHWInfo ToHWInfo() {
            if(!this.IsActive) return null;
            var hwInfo = new Rewired.BridgedControllerHWInfo();
            this.FillHWInfo(hwInfo);
            return hwInfo;
        }

        [Rewired.CustomObfuscation(rename=false)]
        public Rewired.BridgedController ToBridgedController() {
            // Null when inactive; otherwise built by the BridgedController overload of FillHWInfo,
            // which also attaches this wrapper and the game map.
            if(!this.IsActive) return null;
            var bridgedController = new Rewired.BridgedController();
            this.FillHWInfo(bridgedController);
            return bridgedController;
        }

        [Rewired.CustomObfuscation(rename=false)]
        public Rewired.ControllerDisconnectedEventArgs ToControllerDisconnectedEventArgs() {
            // Needs only the rewired id, so it still works after the device is gone;
            // SendConnectionEvent uses it for disconnects.
            return new Rewired.ControllerDisconnectedEventArgs(this.rewiredIdValue);
        }

        /// <summary>
        /// Maps each hardware map axis into axisValues; the map's axis list must not be longer than
        /// axisCount or it throws. A change of at least AxisChangeThreshold calls wakeSystem once
        /// per frame, and axisPressed and hasReceivedInput latch on any nonzero value. The OSX
        /// branch reads sticks through GetAxisValue, the InternalDriver branch reads raw arrays
        /// through GetDriverAxisValue, and any other platform throws.
        /// </summary>
        private void UpdateAxes() {
            if(this.axisCount <= 0) return;
            Rewired.InputPlatform platform = this.hardwareMap.map.platform;
            if(platform == Rewired.InputPlatform.MacOSX) {

                // OSX Native

                Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis[] axes = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base)this.hardwareMap.map).Axes_orig;
                // A map without axes leaves axisValues as they were.
                if(axes == null) return;
                for(int i = 0; i < axes.Length; i++) {
                    if(i >= this.axisCount) throw new System.Exception("Number of axes in hardware map does not match number of axes found in controller!");
                    float value = this.GetAxisValue(axes[i]);
                    // The frame test runs first, so HasChanged is skipped once this joystick has
                    // already woken the system this frame.
                    if(this.lastPollFrame != Rewired.ReInput.absFrame && HasChanged(this.axisValues[i], value)) {
                        if(this.wakeSystem != null) this.wakeSystem();
                        this.lastPollFrame = Rewired.ReInput.absFrame;
                    }
                    this.axisValues[i] = value;
                    if(!this.axisPressed[i] && value != 0.0f) this.axisPressed[i] = true;
                    if(!this.hasReceivedInput && value != 0.0f) this.hasReceivedInput = true;
                }

            } else if(platform == Rewired.InputPlatform.InternalDriver) {

                // InternalDriver

                Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Axis[] axes = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base)this.hardwareMap.map).Axes_orig;
                if(axes == null) return;
                for(int i = 0; i < axes.Length; i++) {
                    if(i >= this.axisCount) throw new System.Exception("Number of axes in hardware map does not match number of axes found in controller!");
                    float value = this.GetDriverAxisValue(axes[i]);
                    if(this.lastPollFrame != Rewired.ReInput.absFrame && HasChanged(this.axisValues[i], value)) {
                        if(this.wakeSystem != null) this.wakeSystem();
                        this.lastPollFrame = Rewired.ReInput.absFrame;
                    }
                    this.axisValues[i] = value;
                    if(!this.axisPressed[i] && value != 0.0f) this.axisPressed[i] = true;
                    if(!this.hasReceivedInput && value != 0.0f) this.hasReceivedInput = true;
                }
            } else {
                throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Mirrors UpdateAxes for buttons, except that only a flip between released and pressed
        /// wakes the system, so a pressure change while held does not. InternalDriver buttons are
        /// booleans stored as 1 or 0.
        /// </summary>
        private void UpdateButtons() {
            if(this.buttonCount <= 0) return; // no buttons
            Rewired.InputPlatform platform = this.hardwareMap.map.platform;
            if(platform == Rewired.InputPlatform.MacOSX) {
                // OSX Native Controller
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Button[] mapButtons = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base)this.hardwareMap.map).Buttons_orig;
                if(mapButtons == null) return;
                for(int i = 0; i < mapButtons.Length; i++) {
                    if(i >= this.buttonCount) throw new System.Exception("Number of buttons in hardware map does not match number of buttons found in controller!");
                    float value = this.GetButtonValue(mapButtons[i]);
                    // Compares the stored state before overwriting it: pressure going from 0.4 to
                    // 0.9 stays pressed and does not wake, 0 to 0.4 does.
                    if(this.lastPollFrame != Rewired.ReInput.absFrame && (this.buttonStates[i].value > 0.0f) != (value > 0.0f)) {
                        if(this.wakeSystem != null) this.wakeSystem();
                        this.lastPollFrame = Rewired.ReInput.absFrame;
                    }
                    this.buttonStates[i].value = value;
                    // Once input has been seen, the latch test is skipped.
                    if(this.hasReceivedInput) continue;
                    if(this.buttonStates[i].value > 0.0f) this.hasReceivedInput = true;
                }
            } else if(platform == Rewired.InputPlatform.InternalDriver) {
                // Internal driver
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Button[] mapButtons = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base)this.hardwareMap.map).Buttons_orig;
                if(mapButtons == null) return;
                for(int i = 0; i < mapButtons.Length; i++) {
                    if(i >= this.buttonCount) throw new System.Exception("Number of buttons in hardware map does not match number of buttons found in controller!");
                    float value = this.GetDriverButtonValue(mapButtons[i])
                        ? 1.0f : 0.0f;
                    if(this.lastPollFrame != Rewired.ReInput.absFrame && (this.buttonStates[i].value > 0.0f) != (value > 0.0f)) {
                        if(this.wakeSystem != null) this.wakeSystem();
                        this.lastPollFrame = Rewired.ReInput.absFrame;
                    }
                    this.buttonStates[i].value = value;
                    if(this.hasReceivedInput) continue;
                    if(this.buttonStates[i].value > 0.0f) this.hasReceivedInput = true;
                }
            } else {
                throw new System.ArgumentNullException();
            }
        }

        // Gets the value of a mapped axis from a stick axis, button or hat
        private float GetAxisValue(Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis axis) {
            // Axis sources read a stick axis normalized to -1..1. Button sources give the button's
            // pressure or 0/1, negated for a negative contribution, so a half-pressed pressure
            // button mapped negative yields -0.5. Hat sources turn the hat value into -1, 0 or 1,
            // then drop the half outside the requested range and apply invert. A null axis, an
            // unconnected source or an index past a bound yields 0.
            if(axis == null) return 0.0f;

            if(axis.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Axis) {

                // Is axis

                if(axis.sourceAxis == Rewired.Platforms.OSXAxis.None) return 0.0f;
                AxisState stick = this.GetStick(axis.sourceStick);
                if(stick == null) return 0.0f;
                return this.GetAxisValue(stick, axis.sourceAxis, axis.sourceOtherAxis);

            } else if(axis.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Button) {

                // Is button

                int index = axis.sourceButton;
                if(index < 0 || index >= this.hardwareButtonCount) return 0.0f;
                // Button sources are also capped below index 128, whatever the hardware count.
                if(index >= 128) return 0.0f;

                float value = this.buttons[index].Value;
                // Values approximately zero come back as exactly 0.
                if(Rewired.Utils.MathTools.Approximately(value, 0.0f)) return 0.0f;
                if(axis.buttonAxisContribution == Rewired.Pole.Negative) value *= -1.0f;
                return value;

            } else if(axis.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Hat) {

                // Is joystick HAT

                AxisState stick = this.GetStick(axis.sourceStick);
                if(stick == null) return 0.0f;

                int hat = axis.sourceHat;
                if(hat < 0) return 0.0f;
                if(hat >= stick.hatCount) return 0.0f;
                // Hats are capped at four per stick, as sticks are capped at four in GetStick.
                if(hat >= 4) return 0.0f;

                int hatValue = stick.hats[hat].value;
                // A negative hat value means centered.
                if(hatValue < 0) return 0.0f;

                float value;
                if(axis.sourceHatDirection == Rewired.Data.Mapping.AxisDirection.Horizontal) value = this.GetHatAxisValue(hatValue, Rewired.Data.Mapping.AxisDirection.Horizontal);
                else value = this.GetHatAxisValue(hatValue, Rewired.Data.Mapping.AxisDirection.Vertical);

                // A Positive range keeps only the positive half and any other non-Full range only
                // the negative half; a vertical hat pointing down gives -1, which a Positive range
                // turns into 0.
                if(axis.sourceHatRange != Rewired.AxisRange.Full) {
                    if(axis.sourceHatRange == Rewired.AxisRange.Positive) {
                        if(value < 0.0f) return 0.0f;
                    } else {
                        if(value > 0.0f) return 0.0f;
                    }
                }
                if(axis.invert) value *= -1.0f;
                return value;
            }
            return 0.0f;
        }

        /// <summary>
        /// Reads X, Y or one of at most 14 other axes and normalizes the raw integer; OSXAxis.None
        /// and unlisted axes give 0.
        /// </summary>
        private float GetAxisValue(AxisState stick, Rewired.Platforms.OSXAxis axis, int otherAxisIndex) {
            if(stick == null) return 0.0f;
            switch (axis) {
                case Rewired.Platforms.OSXAxis.X: return this.NormalizeAxis(stick.xAxis.value);
                case Rewired.Platforms.OSXAxis.Y: return this.NormalizeAxis(stick.yAxis.value);
                case Rewired.Platforms.OSXAxis.Other:
                    if(otherAxisIndex < 0 || otherAxisIndex >= stick.otherAxisCount) return 0.0f;
                    if(otherAxisIndex >= 14) return 0.0f;
                    return this.NormalizeAxis(stick.otherAxes[otherAxisIndex].value);
            }
            return 0.0f;
        }

        private float GetButtonValue(Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Button button) {
            // Button sources check two conditions first: if any button in
            // ignoreIfButtonsActiveButtons is pressed the result is 0, and with
            // requireMultipleButtons the result is 1 only when every required button is pressed,
            // so an empty required list gives 0. Both lists index buttons directly, so they must
            // hold valid hardware button indices. Axis sources give 1 past the dead zone on the
            // chosen pole; hat sources test one of eight directions.
            if(button == null) return 0.0f;

            // Button
            if(button.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Button) {
                // Check ignoreIfButtonsActive
                if(button.ignoreIfButtonsActive) {
                    for(int i = 0; i < button.ignoreIfButtonsActiveButtons.Length; i++) {
                        if(this.buttons[button.ignoreIfButtonsActiveButtons[i]].IsPressed) return 0.0f;
                    }
                }
                // Check requireMultipleButtons
                if(button.requireMultipleButtons) {
                    bool allPressed = false;
                    for(int i = 0; i < button.requiredButtons.Length; i++) {
                        if(!this.buttons[button.requiredButtons[i]].IsPressed) return 0.0f;
                        allPressed = true;
                    }
                    return allPressed ? 1.0f : 0.0f;
                }
                int index = button.sourceButton;
                if(index < 0) return 0.0f; // not connected
                if(index >= this.hardwareButtonCount) return 0.0f; // no "slot" reserved for this button
                if(index >= 128) return 0.0f;
                return this.buttons[index].Value;
            } else if(button.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Axis) {
                if(button.sourceAxis == Rewired.Platforms.OSXAxis.None) return 0.0f;
                AxisState stick = this.GetStick(button.sourceStick);
                if(stick == null) return 0.0f;
                float axisValue = this.GetAxisValue(stick, button.sourceAxis, button.sourceOtherAxis);
                // The dead zone compares absolute values: with a dead zone of 0.2, an axis at -0.3
                // passes and then only the pole decides.
                if(Rewired.Utils.MathTools.Abs(axisValue) <= button.axisDeadZone) return 0.0f;
                if(button.sourceAxisPole == Rewired.Pole.Positive) {
                    if(axisValue < 0.0f) return 0.0f;
                } else {
                    if(axisValue > 0.0f) return 0.0f;
                }
                return 1.0f;
            } else if(button.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Hat) {
                AxisState stick = this.GetStick(button.sourceStick);
                if(stick == null) return 0.0f;
                int hat = button.sourceHat;
                if(hat < 0) return 0.0f;
                if(hat >= stick.hatCount) return 0.0f;
                if(hat >= 4) return 0.0f;
                int value = stick.hats[hat].value;
                // Directions are numbered clockwise from Up = 0 to UpLeft = 7; GetHatButtonValue
                // multiplies the index by 4500.
                switch (button.sourceHatDirection) {
                    case Rewired.Data.Mapping.HatDirection.Up: return this.GetHatButtonValue(value, 0, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.UpRight: return this.GetHatButtonValue(value, 1, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Right: return this.GetHatButtonValue(value, 2, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.DownRight: return this.GetHatButtonValue(value, 3, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Down: return this.GetHatButtonValue(value, 4, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.DownLeft: return this.GetHatButtonValue(value, 5, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Left: return this.GetHatButtonValue(value, 6, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.UpLeft: return this.GetHatButtonValue(value, 7, button.sourceHatType);
                }
                return 0.0f;
            }
            return 0.0f;
        }

        // Gets a joystick HAT value as a button for the direction provided
        private float GetHatButtonValue(int value, int direction, Rewired.Data.Mapping.HatType hatType) {
            // hat returns -1 or other negative number to represent centered hat
            if(value < 0) return 0.0f;
            // For unknown controllers the helper can veto this direction, giving 0, and it
            // receives hatType by reference so it may change the hat type used below.
            if(this.hardwareMap.isUnknownController) {
                if(!Rewired.Utils.InputTools.HandleForced4WayHatsOnUnknownControllers(direction, ref hatType)) return 0.0f;
            }
            // The value is treated as a position on a 36000-unit circle with directions 4500
            // apart, so direction 2 is centered at 9000. Eight-way hats need the exact center
            // value. Four-way hats accept anything strictly within 9000 of the center: for Right,
            // 4500 and 13500 both count, 0 does not. For Up, values above 27000 are shifted down
            // by 36000, so 31500 becomes -4500 and counts as Up.
            int step = 4500;
            int center = step * direction;
            if(hatType == Rewired.Data.Mapping.HatType.EightWay && value != center) return 0.0f;
            int wrapLimit;
            int range;
            if(hatType == Rewired.Data.Mapping.HatType.EightWay) {
                wrapLimit = 31500;
                range = 4500;
            } else {
                wrapLimit = 27000;
                range = 9000;
            }
            if(direction == 0 && value > wrapLimit) value -= 36000;
            if(value >= center + range || value <= center - range) return 0.0f;
            return 1.0f;
        }

        // Continuous directional axis. Returns -1 to 1 for the axis direction provided.
        private float GetHatAxisValue(int value, Rewired.Data.Mapping.AxisDirection direction) {
            // hat returns -1 or other negative number to represent centered hat
            if(value < 0) return 0.0f;
            // Vertical gives 1 above 27000 or below 9000, -1 strictly between 9000 and 27000, and
            // 0 at exactly 9000 or 27000; horizontal gives 1 strictly between 0 and 18000, -1
            // above 18000, and 0 at 0 or 18000. So 4500 gives 1 on both axes and 22500 gives -1 on
            // both.
            if(direction == Rewired.Data.Mapping.AxisDirection.Vertical) {
                if(value > 27000) return 1.0f;
                if(value < 9000) return 1.0f;
                if(value >= 27000) return 0.0f;
                if(value > 9000) return -1.0f;
                return 0.0f;
            }
            // horizontal
            if(value > 0 && value < 18000) return 1.0f;
            if(value > 18000) return -1.0f;
            return 0.0f;
        }

        /// <summary>
        /// Divides the magnitude by 65536, restores the sign and clamps to -1..1: 32768 gives 0.5
        /// and -70000 gives -1.
        /// </summary>
        private float NormalizeAxis(int value) {
            if(value == 0) return 0.0f;
            return Rewired.Utils.MathTools.Clamp(((float)Rewired.Utils.MathTools.Abs(value)) / 65536f * (float)Rewired.Utils.MathTools.Sign(value), -1.0f, 1.0f);
        }

        /// <summary>
        /// Returns null for a negative index, an index past the stick count or an index of 4 or
        /// more; callers treat null as a zero value.
        /// </summary>
        private AxisState GetStick(int index) {
            if(index < 0) return null;
            if(index >= this.hardwareStickCount) return null;
            if(index >= 4) return null;
            return this.sticks[index];
        }

        /// <summary>
        /// One ButtonState per hardware button, with pressure sensitivity asked from the device.
        /// </summary>
        private ButtonState[] CreateButtons(int count) {
            ButtonState[] array = new ButtonState[count];
            for(int i = 0; i < count; i++) {
                array[i] = new ButtonState(this.hardwareJoystick.IsButtonPressureSensitive(i));
            }
            return array;
        }

        /// <summary>
        /// A mapped button is pressure-sensitive only when the map is an OSX map and the entry is a
        /// single hardware button within range whose device button is pressure-sensitive;
        /// InternalDriver maps and combo, axis or hat sources get plain buttons. The loop indexes
        /// Buttons_orig by mapped button number, so it must hold at least buttonCount entries.
        /// </summary>
        private ButtonPressureState[] CreateButtonStates(int count) {
            var array = new ButtonPressureState[count];
            var macMap = this.hardwareMap.map as Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base;
            if(macMap == null) {
                for(int i = 0; i < count; i++) {
                    array[i] = new ButtonPressureState(false);
                }
                return array;
            }
            for(int i = 0; i < count; i++) {
                bool isPressureSensitive = false;
                var button = macMap.Buttons_orig[i];
                if(button != null) {
                    if(button.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Button) {
                        // hardware button
                        if(button.requireMultipleButtons) isPressureSensitive = false;
                        else if(button.sourceButton < 0) isPressureSensitive = false; // controller not connected; we don't know anything about it yet
                        else if(button.sourceButton >= this.hardwareButtonCount) isPressureSensitive = false;
                        else isPressureSensitive = hardwareJoystick.IsButtonPressureSensitive(button.sourceButton);
                    }
                }
                array[i] = new ButtonPressureState(isPressureSensitive);
            }
            return array;
        }

        /// <summary>
        /// Seeds the raw samples of auto-centering OSX axes with the map's axisZero so they read as
        /// their rest value before the first event arrives. The value is scaled by 65536, the
        /// inverse of NormalizeAxis, so an axisZero of -1 is stored as -65536 and reads back as -1.
        /// InternalDriver maps are not calibrated.
        /// </summary>
        private void CalibrateAxes() {
            if(this.axisCount <= 0) return; // no axes
            if(this.hardwareMap.map.platform != Rewired.InputPlatform.MacOSX) return;

            // OSX Native Axes
            Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis[] axes = ((Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base)this.hardwareMap.map).Axes_orig;
            if(axes == null) return;
            for(int i = 0; i < axes.Length; i++) {
                Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis axis = axes[i];
                if(axis.sourceType != Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Axis) continue;
                if(!axis.calibrateAxis) continue;
                AxisState stick = this.GetStick(axis.sourceStick);
                if(stick == null) continue;

                // Calibrate auto-centering axes
                float axisZero = axis.axisZero;
                int value = (int)(axisZero * 65536f);
                float timestamp = Rewired.ReInput.realTime;
                switch(axis.sourceAxis) {
                    case Rewired.Platforms.OSXAxis.X:
                        stick.xAxis = new AxisSample(value, timestamp);
                        break;
                    case Rewired.Platforms.OSXAxis.Y:
                        stick.yAxis = new AxisSample(value, timestamp);
                        break;
                    case Rewired.Platforms.OSXAxis.Other:
                        // Out-of-range other-axis indices are skipped rather than thrown.
                        if(axis.sourceOtherAxis >= 0 && axis.sourceOtherAxis < stick.otherAxisCount) {
                            stick.otherAxes[axis.sourceOtherAxis] = new AxisSample(value, timestamp);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Asks the manager's map lookup with this device's hardware info. On success the map's
        /// axis and button counts replace the device counts; on null it logs an error and leaves
        /// the device counts in place.
        /// </summary>
        private void LoadHardwareMap() {
            this.hardwareMap = this.getHardwareMap(this.ToHWInfo());
            if(this.hardwareMap == null) {
                Rewired.Logger.LogError("Default hardware map not found!");
                return;
            }
            this.axisCount = this.hardwareMap.axisCount;
            this.buttonCount = this.hardwareMap.buttonCount;
        }

        /// <summary>
        /// Copies identifying data and the hardware counts, not the mapped counts, from the device.
        /// </summary>
        private void FillHWInfo(Rewired.BridgedControllerHWInfo info) {
            info.inputManagerSource = this.hardwareJoystick.Source;
            info.inputSource = info.inputManagerSource;
            info.deviceType = Rewired.ControlDeviceType.Joystick;
            info.hardwareIdentifier = this.hardwareJoystick.HardwareIdentifier;
            info.hardwareAxisCount = this.hardwareAxisCount;
            info.hardwareButtonCount = this.hardwareButtonCount;
            info.hardwareHatCount = this.hardwareHatCount;
            info.hw_productName = this.hardwareJoystick.ProductName;
            info.hw_productId = this.hardwareJoystick.ProductId;
            info.hw_manufacturer = this.hardwareJoystick.ManufacturerName;
            info.hw_serialNumber = this.hardwareJoystick.SerialNumber;
            info.hw_vendorId = this.hardwareJoystick.VendorId;
            info.hw_version = (int)this.hardwareJoystick.VersionNumber;
            info.hw_supportsVibration = this.hardwareJoystick.SupportsVibration;
            // Vibration motor count is taken from the device's VibrationMotorCount. The result is 0 when
            // there is no device.
            info.hw_localVibrationMotorCount = this.hardwareJoystick != null ? hardwareJoystick.VibrationMotorCount : 0;
        }

        /// <summary>
        /// Adds what a bridged controller needs beyond the hardware info: a reference back to this
        /// wrapper, the game map, the mapped counts, per-button pressure flags from buttonStates,
        /// the type guid and the extension. unknownControllerHats is null unless the controller is
        /// unknown.
        /// </summary>
        private void FillHWInfo(Rewired.BridgedController controller) {
            this.FillHWInfo((Rewired.BridgedControllerHWInfo)controller);
            controller.sourceJoystick = this;
            controller.gameHardwareMap = this.hardwareMap.ToGameHardwareControllerMap();
            controller.instanceName = this.hardwareJoystick.ProductName;
            controller.axisCount = this.axisCount;
            controller.buttonCount = this.buttonCount;
            controller.isButtonPressureSensitive = new bool[this.buttonCount];
            for(int i = 0; i < this.buttonCount; i++) {
                controller.isButtonPressureSensitive[i] = this.buttonStates[i].isPressureSensitive;
            }
            controller.productName = this.hardwareJoystick.ProductName;
            controller.isXInputDevice = false;
            controller.unknownControllerHats = this.CreateUnknownControllerHats();
            controller.controllerTypeGuid = this.controllerGuid;
            controller.controllerExtension = this.extension;
        }

        /// <summary>
        /// Builds 16 hats of eight consecutive button indices each, starting at 128: hat 0 uses 128
        /// to 135 and hat 15 uses 248 to 255.
        /// </summary>
        private Rewired.UnknownControllerHat[] CreateUnknownControllerHats() {
            if(!this.isUnknownController) return null;
            var result = new Rewired.UnknownControllerHat[16];
            for(int i = 0; i < 16; i++) {
                int firstButton = 128 + i * 8;
                int[] array = new int[8];
                array[0] = firstButton;
                array[1] = firstButton + 1;
                array[2] = firstButton + 2;
                array[3] = firstButton + 3;
                array[4] = firstButton + 4;
                array[5] = firstButton + 5;
                array[6] = firstButton + 6;
                array[7] = firstButton + 7;
                var hardwareHatButtons = new Rewired.UnknownControllerHat.HatButtons(array);
                result[i] = new Rewired.UnknownControllerHat(hardwareHatButtons);
            }
            return result;
        }

        // Reads the current button, axis and hat values directly from the device
        private void PollDevice() {
            // Only CustomHidJoystick devices are polled; for any other Hid device the raw arrays
            // keep their last values.
            CustomHidJoystick device = this.hardwareJoystick as CustomHidJoystick;
            if(device == null) return;
            for(int i = 0; i < this.hardwareButtonCount; i++) {
                // Written untimed into the loop set's current state with timestamp 0, unlike
                // event-driven presses.
                this.buttons[i].SetValue(device.IsButtonPressed(i) ? 1 : 0, 0.0f, false);
            }
            for(int i = 0; i < this.hardwareAxisCount; i++) {
                this.axisRawValues[i] = device.GetAxisValue(i);
            }
            for(int i = 0; i < this.hatValues.Length; i++) {
                this.hatValues[i] = device.GetHatValue(i);
            }
        }

        /// <summary>
        /// Per-axis form of the InternalDriver loop in UpdateAxes, without the wake check or the
        /// axisPressed latch; it throws when index is past axisCount.
        /// </summary>
        private void UpdateAxis(Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Axis axis, int index) {
            if(index >= this.axisCount) throw new System.Exception("Number of axes in hardware map does not match number of axes found in controller!");
            this.axisValues[index] = this.GetDriverAxisValue(axis);
            if(this.hasReceivedInput) return; // already found an event, no need to efficiently track
            if(this.axisValues[index] != 0.0f) this.hasReceivedInput = true;
        }

        /// <summary>
        /// Per-button form of the InternalDriver loop in UpdateButtons, without the wake check; the
        /// latch test needs at least 1, which a pressed button always yields through the 1/0
        /// conversion.
        /// </summary>
        private void UpdateButton(Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Button button, int index) {
            if(index >= this.buttonCount) throw new System.Exception("Number of buttons in hardware map does not match number of buttons found in controller!");
            this.buttonStates[index].value = this.GetDriverButtonValue(button) ? 1.0f : 0.0f;
            if(this.hasReceivedInput) return; // already found an event, no need to efficiently track
            if(this.buttonStates[index].value >= 1.0f) this.hasReceivedInput = true;
        }

        /// <summary>
        /// Reads InternalDriver axes from the polled raw arrays rather than sticks. Axis sources
        /// return the raw value as polled, without NormalizeAxis, capped below index 56. Button
        /// sources give 1 or -1 by contribution when pressed, capped below index 256. Hat sources
        /// use hatValues with the same value rules and range filter as the OSX path.
        /// </summary>
        private float GetDriverAxisValue(Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Axis axis) {
            var element = (Rewired.Data.Mapping.HardwareJoystickMap.Platform_Custom.Element)axis;
            if(element.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Axis) {
                // Is axis
                int index = element.sourceAxis;
                if(index < 0 || index >= this.hardwareAxisCount) return 0.0f;
                if(index >= 56) return 0.0f;
                return this.GetRawAxisValue(index);
            } else if(element.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Button) {
                // Is button

                int index = element.sourceButton;
                if(index < 0) return 0.0f; // not connected
                if(index >= this.hardwareButtonCount) return 0.0f; // no "slot" reserved for this button
                if(index >= 256) return 0.0f;
                bool pressed = buttons[index].IsPressed;
                if(!pressed) return 0.0f;
                if(((Rewired.Data.Mapping.HardwareJoystickMap.Platform_Custom.Axis)axis).buttonAxisContribution == Rewired.Pole.Positive) return 1.0f;
                return -1.0f;
            } else if(element.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Hat) {
                // Is joystick HAT
                int hat = axis.sourceHat;
                if(hat < 0) return 0.0f;
                if(hat >= this.hardwareHatCount) return 0.0f;
                if(hat >= 4) return 0.0f;
                int hatValue = this.hatValues[hat];
                if(hatValue < 0) return 0.0f;

                float value;
                if(axis.sourceHatDirection == Rewired.Data.Mapping.AxisDirection.Horizontal) value = this.GetHatAxisValue(hatValue, Rewired.Data.Mapping.AxisDirection.Horizontal);
                else value = this.GetHatAxisValue(hatValue, Rewired.Data.Mapping.AxisDirection.Vertical);

                if(axis.sourceHatRange != Rewired.AxisRange.Full) {
                    if(axis.sourceHatRange == Rewired.AxisRange.Positive) {
                        if(value < 0.0f) return 0.0f;
                    } else {
                        if(value > 0.0f) return 0.0f;
                    }
                }
                if(((Rewired.Data.Mapping.HardwareJoystickMap.Platform_Custom.Axis)axis).invert) value *= -1.0f;
                return value;
            }
            return 0.0f;
        }

        /// <summary>
        /// Bounds-checked read of axisRawValues; out-of-range indices read as 0.
        /// </summary>
        private float GetRawAxisValue(int index) {
            if(index < 0) return 0.0f;
            if(index >= this.hardwareAxisCount) return 0.0f;
            return this.axisRawValues[index];
        }

        /// <summary>
        /// Boolean counterpart of GetDriverAxisValue: button sources read IsPressed, axis sources
        /// test dead zone and pole on the raw value, and hat sources test one of eight directions
        /// on hatValues. Unknown source types give false.
        /// </summary>
        private bool GetDriverButtonValue(Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Button button) {
            var element = (Rewired.Data.Mapping.HardwareJoystickMap.Platform_Custom.Element)button;
            if(element.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Button) {
                int index = element.sourceButton;
                if(index < 0) return false; // not connected
                if(index >= this.hardwareButtonCount) return false; // no "slot" reserved for this button
                if(index >= 256) return false;
                return this.buttons[index].IsPressed;
            } else if(element.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Axis) {
                // Is axis
                int index = element.sourceAxis;
                if(index < 0 || index >= this.hardwareAxisCount) return false; // not connected
                if(index >= 56) return false;
                float axisValue = this.GetRawAxisValue(index);
                // With a dead zone of 0.25, raw 0.3 passes and raw -0.2 does not, before the pole
                // is checked.
                if(Rewired.Utils.MathTools.Abs(axisValue) <= element.axisDeadZone) return false;
                if(((Rewired.Data.Mapping.HardwareJoystickMap.Platform_Custom.Button)button).sourceAxisPole == Rewired.Pole.Positive) {
                    if(axisValue < 0.0f) return false;
                } else {
                    if(axisValue > 0.0f) return false;
                }
                return true;
            } else if(element.sourceType == Rewired.Data.Mapping.HardwareElementSourceTypeWithHat.Hat) {
                // Is joystick HAT
                int hat = button.sourceHat;
                if(hat < 0) return false;
                if(hat >= this.hardwareHatCount) return false;
                if(hat >= 4) return false;
                var direction = button.sourceHatDirection;
                switch (direction) {
                    case Rewired.Data.Mapping.HatDirection.Up:
                        return this.IsHatDirectionPressed(this.hatValues[hat], 0, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.UpRight:
                        return this.IsHatDirectionPressed(this.hatValues[hat], 1, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Right:
                        return this.IsHatDirectionPressed(this.hatValues[hat], 2, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.DownRight:
                        return this.IsHatDirectionPressed(this.hatValues[hat], 3, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Down:
                        return this.IsHatDirectionPressed(this.hatValues[hat], 4, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.DownLeft:
                        return this.IsHatDirectionPressed(this.hatValues[hat], 5, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.Left:
                        return this.IsHatDirectionPressed(this.hatValues[hat], 6, button.sourceHatType);
                    case Rewired.Data.Mapping.HatDirection.UpLeft:
                        return this.IsHatDirectionPressed(this.hatValues[hat], 7, button.sourceHatType);
                }
            }
            return false;
        }

        /// <summary>
        /// Same position test as GetHatButtonValue returning a bool, without the unknown-controller
        /// hat handling.
        /// </summary>
        private bool IsHatDirectionPressed(int value, int direction, Rewired.Data.Mapping.HatType hatType) {
            if(value < 0) return false;
            int step = 4500;
            int center = step * direction;
            if(hatType == Rewired.Data.Mapping.HatType.EightWay && value != center) return false;
            int wrapLimit;
            int range;
            if(hatType == Rewired.Data.Mapping.HatType.EightWay) {
                wrapLimit = 31500;
                range = 4500;
            } else {
                wrapLimit = 27000;
                range = 9000;
            }
            if(direction == 0 && value > wrapLimit) value -= 36000;
            if(value >= center + range || value <= center - range) return false;
            return true;
        }

        /// <summary>
        /// Vertical: above 27000 or below 9000 gives 1, strictly between gives -1, exactly 9000 or
        /// 27000 gives 0. Horizontal: strictly between 0 and 18000 gives 1, above 18000 gives -1,
        /// otherwise 0.
        /// </summary>
        private float GetDriverHatAxisValue(int value, Rewired.Data.Mapping.AxisDirection direction) {
            // hat returns -1 or other negative number to represent centered hat
            if(value < 0) return 0.0f;
            if(direction == Rewired.Data.Mapping.AxisDirection.Vertical) {
                if(value > 27000) return 1.0f;
                if(value < 9000) return 1.0f;
                if(value < 27000 && value > 9000) return -1.0f;
                return 0.0f;
            }
            // horizontal
            if(value > 0 && value < 18000) return 1.0f;
            if(value > 18000) return -1.0f;
            return 0.0f;
        }

        /// <summary>
        /// Marks the wrapper disposed; nothing else is released.
        /// </summary>
        ~OsxJoystick() {
            this.Dispose(false);
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets the disposed flag, which makes IsActive false; the device itself is not
        /// disposed here, and a second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(this.disposed) return;

            this.disposed = true;
        }

        /// <summary>
        /// Comparison for List.Sort; AssignIds uses it last, so the joysticks list ends up ordered
        /// by input manager id.
        /// </summary>
        public static int CompareByInputManagerId(OsxJoystickInputManager.OsxJoystick a, OsxJoystickInputManager.OsxJoystick b) {
            if(a.inputManagerIdValue < b.inputManagerIdValue) return -1;
            if(a.inputManagerIdValue > b.inputManagerIdValue) return 1;
            return 0;
        }

        /// <summary>
        /// Comparison for List.Sort; AssignIds sorts by it before matching.
        /// </summary>
        public static int CompareByHardwareIndex(OsxJoystickInputManager.OsxJoystick a, OsxJoystickInputManager.OsxJoystick b) {
            if(a.hardwareIndex < b.hardwareIndex) return -1;
            if(a.hardwareIndex > b.hardwareIndex) return 1;
            return 0;
        }

        /// <summary>
        /// Uses &gt;=, so a change of exactly the threshold counts.
        /// </summary>
        private static bool HasChanged(float oldValue, float newValue) {
            return Rewired.Utils.MathTools.Abs(newValue - oldValue) >= AxisChangeThreshold;
        }

        /// <summary>
        /// Event-driven state of one HID element set: optional X and Y samples plus a fixed number
        /// of other axes and hats, each holding the latest raw integer and its event timestamp.
        /// </summary>
        public class AxisState {
            public readonly bool hasXAxis;
            public readonly bool hasYAxis;
            public readonly int otherAxisCount;
            public readonly int hatCount;
            public OsxJoystickInputManager.OsxJoystick.AxisSample xAxis;
            public OsxJoystickInputManager.OsxJoystick.AxisSample yAxis;
            public readonly OsxJoystickInputManager.OsxJoystick.AxisSample[] otherAxes;
            public readonly OsxJoystickInputManager.OsxJoystick.HatSample[] hats;

            // Construct from existing mapping stick
            public AxisState(HidDeviceElementSet stick) {
                this.hasXAxis = stick.XAxisElement != null;
                this.hasYAxis = stick.YAxisElement != null;
                this.otherAxisCount = stick.OtherAxisCount;
                this.hatCount = stick.PovCount;
                // Arrays are null when their count is 0, so readers check the count before
                // indexing.
                otherAxes = (otherAxisCount > 0) ?
                    new AxisSample[otherAxisCount] :
                    null;
                hats = (hatCount > 0) ?
                    new HatSample[hatCount] :
                    null;
                // Hats start at -1 so they read as centered until the first hat event; HatSample
                // is a struct, so this writes into the array element itself.
                for(int i = 0; i < hatCount; i++) {
                    hats[i].value = -1;
                }
            }

            /// <summary>
            /// Throws for an out-of-range index; with no other axes every index throws before the
            /// null array is touched.
            /// </summary>
            public void SetOtherAxis(int index, int value, float timestamp) {
                if(index < 0) throw new System.ArgumentOutOfRangeException("index");
                if(index >= this.otherAxisCount) throw new System.ArgumentOutOfRangeException("index");
                this.otherAxes[index].value = value;
                this.otherAxes[index].timestamp = timestamp;
            }

            public void SetHat(int index, int value, float timestamp) {
                if(index < 0) throw new System.ArgumentOutOfRangeException("index");
                if(index >= this.hatCount) throw new System.ArgumentOutOfRangeException("index");
                this.hats[index].value = value;
                this.hats[index].timestamp = timestamp;
            }

            /// <summary>
            /// Copies X and Y and as many other axes and hats as both sides hold; a null other is
            /// ignored.
            /// </summary>
            public void CopyFrom(OsxJoystickInputManager.OsxJoystick.AxisState other) {
                if(other == null) return;
                this.xAxis = other.xAxis;
                this.yAxis = other.yAxis;
                if(otherAxes != null && other.otherAxes != null) {
                    for(int i = 0; i < Rewired.Utils.MathTools.Min(this.otherAxes.Length, other.otherAxes.Length); i++) {
                        this.otherAxes[i] = other.otherAxes[i];
                    }
                }
                if(this.hats != null && other.hats != null) {
                    for(int i = 0; i < Rewired.Utils.MathTools.Min(this.hats.Length, other.hats.Length); i++) {
                        this.hats[i] = other.hats[i];
                    }
                }
            }
        }

        /// <summary>
        /// One hardware button. Presses go into a ButtonLoopSet; IsPressed reads its current
        /// effective value, while Value returns pressure for pressure-sensitive buttons and the
        /// loop set's state as 0 or 1 otherwise.
        /// </summary>
        public class ButtonState {
            public readonly bool isPressureSensitive;
            private int rawValue;
            public float pressure;
            private Rewired.ButtonLoopSet dataSet;

            public int RawValue {
                get {
                    return rawValue;
                }
            }

            public float Value {
                get {
                    // Pressure
                    if(isPressureSensitive) return pressure;

                    // Button
                    if(!this.dataSet.Current.effectiveValue[0]) return 0.0f;
                    return 1.0f;
                }
            }

            /// <summary>
            /// Reads the loop set even for pressure-sensitive buttons, which SetValue marks pressed
            /// for any positive value.
            /// </summary>
            public bool IsPressed {
                get {
                    return this.dataSet.Current.effectiveValue[0];
                }
            }

            public ButtonState(bool isPressureSensitive) {
                this.isPressureSensitive = isPressureSensitive;
                // Uses the configured update loop and a size of 1; in this class only element 0 is
                // read or written.
                dataSet = new Rewired.ButtonLoopSet(Rewired.ReInput.UserData.ConfigVars.updateLoop, 1);
            }

            /// <summary>
            /// Pressure-sensitive values scale by 65536 and clamp: 32768 gives pressure 0.5 and
            /// 100000 gives 1, while zero or negative gives 0 and released. Other buttons are
            /// pressed for any positive value, with pressure 1 or 0. Timed calls go through the
            /// loop set with the event timestamp; untimed calls set its current state directly.
            /// </summary>
            public void SetValue(int value, float timestamp, bool timed) {
                this.rawValue = value;

                bool pressed;
                if(this.isPressureSensitive) {
                    // Pressure Event
                    if(value <= 0) {
                        this.pressure = 0.0f;
                        pressed = false;
                    } else {
                        this.pressure = Rewired.Utils.MathTools.Clamp((float)value / 65536f, 0.0f, 1.0f);
                        pressed = true;
                    }
                } else {
                    // Non-Pressure Event
                    pressed = value > 0;
                    pressure = pressed ? 1.0f : 0.0f;
                }

                if(timed) {
                    dataSet.SetValue(0, pressed, timestamp);
                    return;
                }
                this.dataSet.Current.SetValue(0, pressed);
            }

            /// <summary>
            /// Takes over the other button's loop set along with its raw value and pressure;
            /// isPressureSensitive stays as constructed.
            /// </summary>
            public void CopyFrom(OsxJoystickInputManager.OsxJoystick.ButtonState other) {
                if(other == null) return;
                this.rawValue = other.rawValue;
                this.pressure = other.pressure;
                this.dataSet = other.dataSet;
            }

            public void SetUpdateLoop(Rewired.UpdateLoopType updateLoop) {
                this.dataSet.SetUpdateLoop(updateLoop);
            }

            public void FinishUpdate() {
                this.dataSet.Current.ClearWasTrueThisFrame(); // this must be done after every poll
            }
        }

        /// <summary>
        /// Output value of one mapped button; isPressureSensitive decides whether FillData reports
        /// it as pressure or as a pressed flag.
        /// </summary>
        public class ButtonPressureState {
            public float value;
            public readonly bool isPressureSensitive;

            public ButtonPressureState(bool isPressureSensitive) {
                this.isPressureSensitive = isPressureSensitive;
            }

            public void CopyFrom(OsxJoystickInputManager.OsxJoystick.ButtonPressureState other) {
                if(other == null) return;
                this.value = other.value;
            }
        }


        /// <summary>
        /// Raw axis sample; NormalizeAxis converts the value when it is read.
        /// </summary>
        public struct AxisSample {
            public int value;
            public float timestamp;

            public AxisSample(int value, float timestamp) {
                this.value = value;
                this.timestamp = timestamp;
            }
        }

        /// <summary>
        /// Raw hat sample; a negative value means centered.
        /// </summary>
        public struct HatSample {
            public int value;
            public float timestamp;

            public HatSample(int value, float timestamp) {
                this.value = value;
                this.timestamp = timestamp;
            }
        }
    }

    private Rewired.Data.ConfigVars configVars;
    private HidManager hidManager;
    /// <summary>
    /// Kept equal to the joysticks list length by RefreshJoysticks and used as the loop bound in
    /// place of joysticks.Count.
    /// </summary>
    private int joystickCount;
    private System.Collections.Generic.List<OsxJoystick> joysticks;
    private JoystickRegistry registry;
    /// <summary>
    /// Set by the attach and detach callbacks; the next Update then checks the device list before
    /// syncing.
    /// </summary>
    private bool devicesChanged;
    private Action<int, Rewired.ControllerDataUpdater> inputDataUpdateDelegate;
    /// <summary>
    /// Element events from the HidManager callback, applied in arrival order during Update and
    /// returned to the PendingEvent pool.
    /// </summary>
    private Queue<PendingEvent> pendingEvents;
    /// <summary>
    /// While false, element callbacks are dropped; it goes false on attach or detach and back to
    /// true once the device list has been checked.
    /// </summary>
    private bool acceptingEvents;
    private Rewired.PlatformInputManager primaryManager;
    /// <summary>
    /// Woken by joysticks through HadInput and updated at the end of every Update.
    /// </summary>
    private Rewired.OSX.SystemSleepHelper sleepHelper;
    private Func<Rewired.BridgedControllerHWInfo, Rewired.HardwareJoystickMap_InputManager> getHardwareJoystickMap;
    private Func<int> getNewJoystickId;

    /// <summary>
    /// Only stores delegates and creates the sleep helper and an empty list; registry, queue and
    /// HidManager are created in Initialize, which must run before Update or any callback.
    /// </summary>
    public OsxJoystickInputManager(Rewired.Data.ConfigVars configVars, Func<Rewired.BridgedControllerHWInfo, Rewired.HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager, Func<int> getNewJoystickId) {
        this.configVars = configVars;
        this.getHardwareJoystickMap = getHardwareJoystickMap_InputManager;
        this.getNewJoystickId = getNewJoystickId;
        this.primaryManager = this;
        // Created once, so GetInputDataUpdateDelegate hands out the same delegate each time.
        this.inputDataUpdateDelegate = this.UpdateControllerData;
        this.joysticks = new System.Collections.Generic.List<OsxJoystick>();
        this.sleepHelper = new Rewired.OSX.SystemSleepHelper();
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override int deviceCount {
        get {
            return this.joystickCount;
        }
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override Rewired.PlatformInputManager primaryInputManager {
        get {
            // Always this instance.
            return this.primaryManager;
        }
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override Rewired.Interfaces.IInputSource inputSource {
        get {
            return null;
        }
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override Rewired.InputSource inputSourceType {
        get {
            return Rewired.InputSource.OSX;
        }
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override void Initialize() {
        // The queue's initial capacity of 24 equals the PendingEvent pool size. The HidManager is
        // created last, after the queue its callbacks write to.
        this.registry = new JoystickRegistry();
        this.pendingEvents = new System.Collections.Generic.Queue<PendingEvent>(24);
        this.hidManager = new HidManager(true, this.configVars.osxStandalone_useEnhancedDeviceSupport, new ElementChangedHandler(this.OnElementChanged), new DeviceAttachedHandler(this.OnDeviceAttached), new DeviceDetachedHandler(this.OnDeviceDetached));
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override void Update(Rewired.UpdateLoopType currentUpdateLoop) {
        // A pending device check runs first so the joystick list is current, then the HidManager
        // sync, then the loop sets switch to the running update loop before queued events are
        // applied, then polling and mapping, and only after all that are the per-frame button
        // flags cleared.
        if(this.devicesChanged) {
            this.CheckDeviceChanges();
        }
        this.hidManager.UpdateSynchronously();

        for(int i = 0; i < this.joystickCount; i++) {
            OsxJoystick joystick = this.joysticks[i];
            if(joystick == null) continue;
            joystick.UpdateDataSets(currentUpdateLoop);
        }

        // Events are applied before UpdateJoysticks, so the mapping in this Update already sees
        // them.
        this.ProcessPendingEvents();
        this.UpdateJoysticks();

        for(int i = 0; i < this.joystickCount; i++) {
            OsxJoystick joystick = this.joysticks[i];
            if(joystick == null) continue;
            joystick.FinishUpdate();
        }

        this.sleepHelper.Update();
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override void OnDestroy() {
        // Each is set to null after disposal, so a repeated OnDestroy does nothing.
        if(this.hidManager != null) {
            this.hidManager.Dispose();
            this.hidManager = null;
        }

        if(this.sleepHelper != null) {
            this.sleepHelper.Dispose();
            this.sleepHelper = null;
        }
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override Action<int, Rewired.ControllerDataUpdater> GetInputDataUpdateDelegate() {
        return this.inputDataUpdateDelegate;
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override void UpdateControllerData(int inputManagerId, Rewired.ControllerDataUpdater data) {
        for(int i = 0; i < this.joystickCount; i++) {
            if(this.joysticks[i].inputManagerId != inputManagerId) continue;
            this.joysticks[i].FillData(data);
            return;
        }
        Rewired.Logger.LogError("Invalid joystick Id " + inputManagerId + "!");
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override void SystemDeviceConnected() {
        // Marks the device list for a check in the next Update and stops queuing element events
        // until then, then raises the public event.
        this.devicesChanged = true;
        this.acceptingEvents = false;
        _SystemDeviceConnectedEvent?.Invoke();
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override void SystemDeviceDisconnected() {
        this.devicesChanged = true;
        this.acceptingEvents = false;
        _SystemDeviceDisconnectedEvent?.Invoke();
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override void SetUnityJoystickId(int joystickId, int unityJoystickId) {
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override Rewired.Interfaces.IUnifiedMouseSource GetUnifiedMouseSource() {
        return null;
    }

    [Rewired.CustomObfuscation(rename=false)]
    public override Rewired.Interfaces.IUnifiedKeyboardSource GetUnifiedKeyboardSource() {
        return null;
    }

    /// <summary>
    /// Refreshes from a fresh HidManager device list without the change check.
    /// </summary>
    private void RefreshJoysticks() {
        this.RefreshJoysticks(this.GetCurrentDevices());
    }

    /// <summary>
    /// Rebuilds the wrapper list from scratch: every device gets a new OsxJoystick, AssignIds
    /// carries ids and state over from previous wrappers and the registry, info events go out, then
    /// connection events. Previous wrappers that became inactive are removed before matching so
    /// they cannot pass on ids, and are reported as disconnected. Disconnects are sent before
    /// connects, and element events are accepted again at the end.
    /// </summary>
    private void RefreshJoysticks(System.Collections.Generic.List<HidJoystick> devices) {
        System.Collections.Generic.List<OsxJoystick> previous = this.joysticks;
        int previousCount = this.joystickCount;
        this.joysticks = new System.Collections.Generic.List<OsxJoystick>();
        this.joystickCount = devices.Count;
        System.Collections.Generic.List<OsxJoystick> inactive = new System.Collections.Generic.List<OsxJoystick>();

        // Collect joysticks that are no longer active
        for(int i = previousCount - 1; i >= 0; i--) {
            // Iterates backward so RemoveAt does not shift entries not yet visited.
            if(previous[i] == null || previous[i].IsActive) continue;
            inactive.Add(previous[i]);
            previous.RemoveAt(i);
        }
        // Recomputed because the removals shortened the previous list.
        previousCount = (previous != null) ? previous.Count : 0;

        for(int i = 0; i < this.joystickCount; i++) {
            // Each wrapper wakes the sleep helper through HadInput and resolves its hardware map
            // in its constructor.
            OsxJoystick joystick = new OsxJoystick(devices[i], i, this.getHardwareJoystickMap, new System.Action(this.sleepHelper.HadInput));
            this.joysticks.Add(joystick);
        }

        // After this call the list is sorted by input manager id.
        this.AssignIds(previousCount, this.joystickCount, previous, this.joysticks);

        for(int i = 0; i < this.joystickCount; i++) {
            // Info events go out for every wrapper, matched or new, before any connection event.
            if(this._UpdateControllerInfoEvent == null) continue;
            this._UpdateControllerInfoEvent(new Rewired.UpdateControllerInfoEventArgs((Rewired.Interfaces.IInputManagerJoystickPublic)this.joysticks[i]));
        }

        System.Collections.Generic.List<OsxJoystick> connected = new System.Collections.Generic.List<OsxJoystick>();
        System.Collections.Generic.List<OsxJoystick> disconnected = new System.Collections.Generic.List<OsxJoystick>();
        disconnected.AddRange(inactive);

        // New joysticks that match no previous joystick were connected
        for(int i = 0; i < this.joystickCount; i++) {
            // A new wrapper counts as connected only if no remaining previous wrapper strictly
            // matches its device, so a device that stayed attached produces no event.
            bool found = false;
            for(int j = 0; j < previousCount; j++) {
                if(!this.joysticks[i].hardwareJoystick.Matches(previous[j].hardwareJoystick, true)) continue;
                found = true;
                break;
            }
            if(found) continue;
            connected.Add(this.joysticks[i]);
        }

        // Previous joysticks that match no new joystick were disconnected
        for(int i = 0; i < previousCount; i++) {
            // Remaining previous wrappers with no strict match among the new ones are added after
            // the inactive ones.
            bool found = false;
            for(int j = 0; j < this.joystickCount; j++) {
                if(!previous[i].hardwareJoystick.Matches(this.joysticks[j].hardwareJoystick, true)) continue;
                found = true;
                break;
            }
            if(found) continue;
            disconnected.Add(previous[i]);
        }

        // Disconnects go first, so listeners see a departure before a new arrival from the same
        // rebuild.
        for(int i = 0; i < disconnected.Count; i++) {
            this.SendConnectionEvent(disconnected[i], false);
        }
        for(int i = 0; i < connected.Count; i++) {
            this.SendConnectionEvent(connected[i], true);
        }
        this.acceptingEvents = true;
    }

    /// <summary>
    /// Applies queued events in arrival order to the wrapper built from the event's device; events
    /// for devices without a wrapper are dropped. Each event returns to the pool after use.
    /// </summary>
    private void ProcessPendingEvents() {
        while(this.pendingEvents.Count > 0) {
            PendingEvent pendingEvent = this.pendingEvents.Dequeue();
            for(int i = 0; i < this.joystickCount; i++) {
                // Reference comparison, so an event reaches only the wrapper built from that exact
                // device object.
                if((object)this.joysticks[i].hardwareJoystick != (object)pendingEvent.device) continue;
                this.joysticks[i].ApplyStickValue((StickEventKind)pendingEvent.kind, pendingEvent.stickIndex, pendingEvent.elementIndex, pendingEvent.value, pendingEvent.timestamp);
                break;
            }
            PendingEvent.Release(pendingEvent);
        }
    }

    private void UpdateJoysticks() {
        for(int i = 0; i < this.joystickCount; i++) {
            OsxJoystick joystick = this.joysticks[i];
            if(joystick == null) continue;
            joystick.Update();
        }
    }

    /// <summary>
    /// RefreshAndGetCount is called for its refresh and the count it returns is discarded; the list
    /// is copied from GetDevices.
    /// </summary>
    private System.Collections.Generic.List<HidJoystick> GetCurrentDevices() {
        this.hidManager.RefreshAndGetCount();
        return new System.Collections.Generic.List<HidJoystick>(this.hidManager.GetDevices());
    }

    /// <summary>
    /// Gives each new wrapper an input manager id and a rewired id in four passes of falling
    /// preference: strict then relaxed match against previous wrappers, then strict then relaxed
    /// match against the registry. Wrappers still without an id get the lowest free input manager
    /// id, a new rewired id and a registry entry. Sorting by hardware index first makes earlier
    /// devices win when two could claim the same previous id.
    /// </summary>
    private void AssignIds(int previousCount, int count, System.Collections.Generic.List<OsxJoystick> previous, System.Collections.Generic.List<OsxJoystick> current) {
        if(count > 0) {
            current.Sort(OsxJoystick.CompareByHardwareIndex);
        }
        // Matching against previous wrappers is skipped when either list is empty.
        bool hasPrevious = previousCount > 0 && count > 0;
        if(hasPrevious) {
            this.MatchWithPrevious(count, current, previousCount, previous, JoystickRegistry.MatchMode.Strict);
            this.MatchWithPrevious(count, current, previousCount, previous, JoystickRegistry.MatchMode.Relaxed);
        }
        this.MatchWithRegistry(count, current, JoystickRegistry.MatchMode.Strict);
        this.MatchWithRegistry(count, current, JoystickRegistry.MatchMode.Relaxed);
        for(int i = 0; i < count; i++) {
            OsxJoystick joystick = current[i];
            if(joystick == null) continue;
            if(joystick.inputManagerId >= 0) continue;
            joystick.inputManagerId = GetFreeInputManagerId(current);
            joystick.rewiredId = this.getNewJoystickId();
            this.registry.AddEntry(joystick);
        }
        current.Sort(OsxJoystick.CompareByInputManagerId);
    }

    /// <summary>
    /// Resets to -1 every other wrapper holding inputManagerId, keeping the one at skipIndex.
    /// </summary>
    private void ClearDuplicateInputManagerIds(System.Collections.Generic.List<OsxJoystick> list, int skipIndex, int inputManagerId) {
        int count = list.Count;
        for(int i = 0; i < count; i++) {
            if(i != skipIndex && list[i] != null && list[i].inputManagerId == inputManagerId) {
                list[i].inputManagerId = -1;
            }
        }
    }

    private bool IsInputManagerIdFree(System.Collections.Generic.List<OsxJoystick> list, int inputManagerId) {
        int count = list.Count;
        for(int i = 0; i < count; i++) {
            if(list[i] != null && list[i].inputManagerId == inputManagerId) return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the smallest non-negative id no listed wrapper uses; with 0 and 2 in use it returns
    /// 1. Unassigned wrappers hold -1 and never block an id.
    /// </summary>
    private int GetFreeInputManagerId(System.Collections.Generic.List<OsxJoystick> list) {
        int id = 0;
        int count = list.Count;
        while(true) {
            bool inUse = false;
            for(int i = 0; i < count; i++) {
                if(list[i] == null || list[i].inputManagerId != id) continue;
                inUse = true;
                break;
            }
            if(!inUse) return id;
            id++;
        }
    }

    /// <summary>
    /// A null list gives false; the entries themselves must be non-null.
    /// </summary>
    private bool ContainsRewiredId(System.Collections.Generic.List<OsxJoystick> list, int rewiredId) {
        if(list == null) return false;
        for(int i = 0; i < list.Count; i++) {
            if(list[i].rewiredId == rewiredId) return true;
        }
        return false;
    }

    /// <summary>
    /// For each wrapper without an id, takes the first previous wrapper whose rewired id no current
    /// wrapper holds and that IsSameAs accepts, copies its ids and state, and updates the registry.
    /// Since CopyStateFrom hands over the rewired id, ContainsRewiredId then keeps that previous
    /// wrapper from being claimed twice. Strict mode needs a score of 2 and relaxed 1; the mode
    /// also picks strict or relaxed hardware comparison.
    /// </summary>
    private void MatchWithPrevious(int count, System.Collections.Generic.List<OsxJoystick> current, int previousCount, System.Collections.Generic.List<OsxJoystick> previous, JoystickRegistry.MatchMode mode) {
        int requiredMatch = (mode == JoystickRegistry.MatchMode.Strict) ? 2 : 1;
        bool strict = mode == JoystickRegistry.MatchMode.Strict;
        for(int i = 0; i < count; i++) {
            OsxJoystick joystick = current[i];
            if(joystick == null) continue;
            if(joystick.inputManagerId >= 0) continue;
            for(int j = 0; j < previousCount; j++) {
                OsxJoystick previousJoystick = previous[j];
                if(previousJoystick == null) continue;
                if(this.ContainsRewiredId(current, previousJoystick.rewiredId)) continue;
                if(joystick.IsSameAs(previousJoystick, strict) < requiredMatch) continue;
                joystick.CopyStateFrom(previousJoystick);
                this.registry.Register(joystick);
                break;
            }
        }
    }

    /// <summary>
    /// For each wrapper still without an id, takes the first registry entry describing the same
    /// device whose rewired id is not in use. If that entry's input manager id is already held by
    /// another current wrapper, a free one is chosen and written back to the entry. Entries with a
    /// negative input manager id are skipped.
    /// </summary>
    private void MatchWithRegistry(int count, System.Collections.Generic.List<OsxJoystick> current, JoystickRegistry.MatchMode mode) {
        for(int i = 0; i < count; i++) {
            OsxJoystick joystick = current[i];
            if(joystick == null) continue;
            if(joystick.inputManagerId >= 0) continue;
            JoystickRegistry.RegistryEntry entry = this.FindRegistryEntry(joystick, current, mode);
            if(entry == null) continue;
            int inputManagerId = entry.inputManagerId;
            if(inputManagerId < 0) continue;
            if(!this.IsInputManagerIdFree(current, inputManagerId)) {
                inputManagerId = GetFreeInputManagerId(current);
                entry.inputManagerId = inputManagerId;
            }
            joystick.inputManagerId = inputManagerId;
            joystick.rewiredId = entry.rewiredId;
            registry.Register(joystick);
        }
    }

    /// <summary>
    /// idOnly is false here, so an entry can match by rewired id or by hardware description in the
    /// given mode.
    /// </summary>
    private JoystickRegistry.RegistryEntry FindRegistryEntry(OsxJoystick joystick, System.Collections.Generic.List<OsxJoystick> current, JoystickRegistry.MatchMode mode) {
        System.Collections.Generic.List<JoystickRegistry.RegistryEntry> entries = this.registry.entries;
        for(int i = 0; i < entries.Count; i++) {
            if(
                entries[i].IsSameDevice(joystick, mode, false) &&
                !this.ContainsRewiredId(current, entries[i].rewiredId)
            ) {
                return entries[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds only if HaveDevicesChanged reports a difference; either way it clears the flag and
    /// accepts element events again.
    /// </summary>
    private void CheckDeviceChanges() {
        System.Collections.Generic.List<HidJoystick> devices = this.GetCurrentDevices();
        if(this.HaveDevicesChanged(devices)) {
            this.RefreshJoysticks(devices);
        }
        this.devicesChanged = false;
        this.acceptingEvents = true;
    }

    /// <summary>
    /// Reports a change when any wrapper is inactive, any device lacks a strict match among the
    /// wrappers, or any wrapper lacks one among the devices.
    /// </summary>
    private bool HaveDevicesChanged(System.Collections.Generic.List<HidJoystick> devices) {
        for(int i = 0; i < this.joystickCount; i++) {
            if(this.joysticks[i] != null && !this.joysticks[i].IsActive) return true;
        }
        for(int i = 0; i < devices.Count; i++) {
            bool found = false;
            for(int j = 0; j < this.joystickCount; j++) {
                if(!devices[i].Matches(this.joysticks[j].hardwareJoystick, true)) continue;
                found = true;
                break;
            }
            if(!found) return true;
        }
        for(int i = 0; i < this.joystickCount; i++) {
            if(this.joysticks[i] == null) continue;
            bool found = false;
            for(int j = 0; j < devices.Count; j++) {
                if(this.joysticks[i].hardwareJoystick.Matches(devices[j], true)) {
                    found = true;
                    break;
                }
            }
            if(!found) return true;
        }
        return false;
    }

    /// <summary>
    /// Connected events carry a full bridged controller and disconnected events only the rewired
    /// id; missing handlers are skipped.
    /// </summary>
    private void SendConnectionEvent(OsxJoystick joystick, bool connected) {
        if(connected) {
            if(this._DeviceConnectedEvent != null) {
                this._DeviceConnectedEvent(joystick.ToBridgedController());
            }
        } else {
            if(this._DeviceDisconnectedEvent != null) {
                this._DeviceDisconnectedEvent(joystick.ToControllerDisconnectedEventArgs());
            }
        }
    }

    private void OnElementChanged(IControllerDevice device, int kind, int stickIndex, int elementIndex, int value) {
        // Dropped while a device list change is pending; each queued event carries the real time
        // at which the callback fired.
        if(!this.acceptingEvents) return;
        if(device == null) return;
        this.pendingEvents.Enqueue(PendingEvent.Create(device, kind, stickIndex, elementIndex, value, Rewired.ReInput.realTime));
    }

    private void OnDeviceAttached() {
        // Queued events belong to the old device set, so they are returned to the pool before the
        // check is requested.
        this.ClearPendingEvents();
        this.SystemDeviceConnected();
    }

    private void OnDeviceDetached() {
        this.ClearPendingEvents();
        this.SystemDeviceDisconnected();
    }

    private void ClearPendingEvents() {
        while(this.pendingEvents.Count > 0) PendingEvent.Release(this.pendingEvents.Dequeue());
    }

    /// <summary>
    /// Remembers devices that were given ids during this manager's life, so a device that
    /// reconnects can get its old rewired and input manager ids back. Entries are removed only as
    /// duplicates of a rewired id.
    /// </summary>
    private class JoystickRegistry {
        public System.Collections.Generic.List<RegistryEntry> entries;

        public JoystickRegistry() {
            entries = new System.Collections.Generic.List<RegistryEntry>();
        }

        /// <summary>
        /// Finds the entry with the same rewired id, refreshes its ids and hardware description,
        /// and removes any other entry with that rewired id; without such an entry it adds a new
        /// one.
        /// </summary>
        public void Register(OsxJoystick joystick) {
            if(joystick == null) return;
            int count = entries.Count;
            for(int i = 0; i < count; i++) {
                if(entries[i].IsSameDevice(joystick, JoystickRegistry.MatchMode.Strict, true)) {
                    entries[i].rewiredId = joystick.rewiredId;
                    entries[i].inputManagerId = joystick.inputManagerId;
                    entries[i].stickCount = joystick.hardwareStickCount;
                    entries[i].hardwareAxisCount = joystick.hardwareAxisCount;
                    entries[i].hardwareButtonCount = joystick.hardwareButtonCount;
                    entries[i].hardwareHatCount = joystick.hardwareHatCount;
                    entries[i].productName = joystick.hardwareJoystick.ProductName;
                    entries[i].manufacturer = joystick.hardwareJoystick.ManufacturerName;
                    entries[i].serialNumber = joystick.hardwareJoystick.SerialNumber;
                    entries[i].vendorId = joystick.hardwareJoystick.VendorId;
                    entries[i].productId = joystick.hardwareJoystick.ProductId;
                    entries[i].version = joystick.hardwareJoystick.VersionNumber;
                    entries[i].locationId = joystick.hardwareJoystick.LocationId;
                    this.RemoveDuplicates(joystick.rewiredId, i);
                    return;
                }
            }
            this.AddEntry(joystick);
        }

        /// <summary>
        /// Appends an entry describing the wrapper and removes other entries with the same rewired
        /// id, so that id then appears once.
        /// </summary>
        public void AddEntry(OsxJoystick joystick) {
            System.Collections.Generic.List<JoystickRegistry.RegistryEntry> list = this.entries;
            RegistryEntry entry = new RegistryEntry();
            entry.rewiredId = joystick.rewiredId;
            entry.inputManagerId = joystick.inputManagerId;
            entry.stickCount = joystick.hardwareStickCount;
            entry.hardwareAxisCount = joystick.hardwareAxisCount;
            entry.hardwareButtonCount = joystick.hardwareButtonCount;
            entry.hardwareHatCount = joystick.hardwareHatCount;
            entry.productName = joystick.hardwareJoystick.ProductName;
            entry.manufacturer = joystick.hardwareJoystick.ManufacturerName;
            entry.serialNumber = joystick.hardwareJoystick.SerialNumber;
            entry.vendorId = joystick.hardwareJoystick.VendorId;
            entry.productId = joystick.hardwareJoystick.ProductId;
            entry.version = joystick.hardwareJoystick.VersionNumber;
            entry.locationId = joystick.hardwareJoystick.LocationId;
            list.Add(entry);
            this.RemoveDuplicates(joystick.rewiredId, this.entries.Count - 1);
        }

        /// <summary>
        /// Same search as FindMatch, returning only whether an entry matches.
        /// </summary>
        public bool HasMatch(OsxJoystick joystick, JoystickRegistry.MatchMode mode) {
            int count = this.entries.Count;
            for(int i = 0; i < count; i++) {
                if(this.entries[i].IsSameDevice(joystick, mode, false)) return true;
            }
            return false;
        }

        public JoystickRegistry.RegistryEntry FindMatch(OsxJoystick joystick, JoystickRegistry.MatchMode mode) {
            int count = this.entries.Count;
            for(int i = 0; i < count; i++) {
                if(this.entries[i].IsSameDevice(joystick, mode, false)) return this.entries[i];
            }
            return null;
        }

        /// <summary>
        /// Walks backward: entries above keepIndex are removed before it is reached, which leaves
        /// its position unchanged, and removals below it happen after it has been passed.
        /// </summary>
        private void RemoveDuplicates(int rewiredId, int keepIndex) {
            int last = this.entries.Count - 1;
            for(int i = last; i >= 0; i--) {
                if(i == keepIndex) continue;
                if(this.entries[i].rewiredId != rewiredId) continue;
                this.entries.RemoveAt(i);
            }
        }

        public class RegistryEntry {
            public int rewiredId;
            public int inputManagerId;
            public int stickCount;
            public int hardwareAxisCount;
            public int hardwareButtonCount;
            public int hardwareHatCount;
            public string productName;
            public string manufacturer;
            public string serialNumber;
            public int vendorId;
            public int productId;
            public long version;
            public long locationId;

            /// <summary>
            /// Equal rewired ids match at once; with idOnly nothing else is tried. Otherwise the
            /// stick, button, axis and hat counts must all be equal, then Strict compares vendor,
            /// product, version, serial number, product name and manufacturer, while Relaxed
            /// compares the same fields without the serial number. An undefined mode throws.
            /// </summary>
            public bool IsSameDevice(OsxJoystick joystick, JoystickRegistry.MatchMode mode, bool idOnly) {
                if(joystick.rewiredId == rewiredId) return true;
                if(idOnly) return false;
                if(this.stickCount != joystick.hardwareStickCount) return false;
                if(this.hardwareButtonCount != joystick.hardwareButtonCount) return false;
                if(this.hardwareAxisCount != joystick.hardwareAxisCount) return false;
                if(this.hardwareHatCount != joystick.hardwareHatCount) return false;
                switch (mode) {
                    case JoystickRegistry.MatchMode.Strict:
                        if(this.vendorId != joystick.hardwareJoystick.VendorId) return false;
                        if(this.productId != joystick.hardwareJoystick.ProductId) return false;
                        if(this.version != joystick.hardwareJoystick.VersionNumber) return false;
                        if(this.serialNumber != joystick.hardwareJoystick.SerialNumber) return false;
                        if(this.productName != joystick.hardwareJoystick.ProductName) return false;
                        if(this.manufacturer != joystick.hardwareJoystick.ManufacturerName) return false;
                        return true;
                    case JoystickRegistry.MatchMode.Relaxed:
                        if(this.vendorId != joystick.hardwareJoystick.VendorId) return false;
                        if(this.productId != joystick.hardwareJoystick.ProductId) return false;
                        if(this.version != joystick.hardwareJoystick.VersionNumber) return false;
                        if(this.productName != joystick.hardwareJoystick.ProductName) return false;
                        if(this.manufacturer != joystick.hardwareJoystick.ManufacturerName) return false;
                        return true;
                }
                throw new System.NotSupportedException();
            }
        }

        public enum MatchMode : int {
            Strict = 0,
            Relaxed = 1,
        }
    }

    /// <summary>
    /// Pooled record of one element callback; instances come from Create and go back through
    /// Release, so a released instance must not be read again.
    /// </summary>
    private class PendingEvent {
        private const int PoolSize = 24;

        public IControllerDevice device;
        public int kind;
        public int stickIndex;
        public int elementIndex;
        public int value;
        public float timestamp;

        private static Rewired.Utils.Classes.Utility.ObjectPool<PendingEvent> pool;
        private static Func<PendingEvent> factory;

        private PendingEvent() {
        }

        /// <summary>
        /// Builds the shared pool once, with size PoolSize and a factory that calls the private
        /// constructor.
        /// </summary>
        static PendingEvent() {
            if(factory == null) {
                factory = new Func<PendingEvent>(CreateInstance);
            }
            pool = new Rewired.Utils.Classes.Utility.ObjectPool<PendingEvent>(PoolSize, factory, (Action<PendingEvent>)null);
        }

        /// <summary>
        /// Every field is overwritten, so values left in a reused instance never carry into a new
        /// event.
        /// </summary>
        public static PendingEvent Create(IControllerDevice device, int kind, int stickIndex, int elementIndex, int value, float timestamp) {
            PendingEvent pendingEvent = pool.Get();
            pendingEvent.device = device;
            pendingEvent.kind = kind;
            pendingEvent.stickIndex = stickIndex;
            pendingEvent.elementIndex = elementIndex;
            pendingEvent.value = value;
            pendingEvent.timestamp = timestamp;
            return pendingEvent;
        }

        /// <summary>
        /// Null is ignored.
        /// </summary>
        public static void Release(PendingEvent pendingEvent) {
            if(pendingEvent == null) return;
            pool.Return(pendingEvent);
        }

        private static PendingEvent CreateInstance() {
            return new PendingEvent();
        }
    }

    /// <summary>
    /// Values correspond to the integer kind passed to OnElementChanged and cast back in
    /// ProcessPendingEvents.
    /// </summary>
    private enum StickEventKind : int {
        XAxisValue = 0,
        YAxisValue = 1,
        AxisValue = 2,
        HatValue = 3,
        ButtonValue = 4,
    }
}
