/*
 * Wraps a HID device as a generic joystick by picking one top-level desktop collection, splitting
 * its leaf elements into sticks (axes and POVs) and a shared button list, and scaling raw values
 * before passing them to a callback. Create builds the object through the private constructor,
 * which finds the collections, parses the one chosen by the device's LogicalDeviceNumber, sorts
 * buttons, registers the queue elements and subscribes to input reports. Reports are matched by
 * cookie against the sticks and then the buttons. Optional rumble support is set up last, and
 * Dispose undoes the subscription and releases the lists.
 */
using System.Collections.Generic;

internal sealed class GenericHidJoystick : HidJoystick, System.IDisposable, IHidDevice, IControllerDevice {
    /// <summary>
    /// One entry per parsed collection level that yielded at least one axis or POV; a stick's
    /// position here is the stickIndex reported to the callback.
    /// </summary>
    private List<HidDeviceElementSet> sticks;
    private List<HidElement> buttons;
    /// <summary>
    /// Each entry holds one top-level element chosen by FindCollections; indexed by the device's
    /// LogicalDeviceNumber.
    /// </summary>
    private List<List<HidElement>> collections;
    /// <summary>
    /// Null until SetElementChangedDelegate supplies one. UpdateValueOfAllElements and
    /// OnInputReportResult call it without checking, so a callback is expected to be set before
    /// they run.
    /// </summary>
    private ElementChangedCallback elementChangedCallback;
    private IForceFeedbackDevice forceFeedbackDevice;
    private bool disposed;

    private GenericHidJoystick(HidDevice device) : base(device) {
        try {
            buttons = new List<HidElement>();
            sticks = new List<HidDeviceElementSet>();
            collections = new List<List<HidElement>>();
            // FindCollections must run first, because the count check and the LogicalDeviceNumber
            // index both read collections.
            FindCollections();

            int count = collections.Count;
            if(count == 0) throw new System.Exception(); // No joysticks found
            if(hidDevice.LogicalDeviceNumber >= count) throw new System.ArgumentOutOfRangeException("logicalDeviceNumber");

            // Parse this logical device
            ParseCollection(collections[hidDevice.LogicalDeviceNumber]);

            // Sorting happens before the queue is set and the report handler is subscribed, so a
            // button index always means its position in usage order.
            buttons.Sort(HidElement.CompareByUsage);

            hidDevice.SetQueueElements(GetAllElementsList());
            hidDevice.InputReportReceived += OnInputReportResult;
        } catch {
            Rewired.Logger.LogWarning("Error creating HID joystick!");
            Dispose();
            throw;
        }
        // Force feedback is set up outside the try block, so its failures never stop construction;
        // InitializeForceFeedback handles its own errors.
        elementChangedCallback = null;
        InitializeForceFeedback();
    }

    public int CollectionCount {
        get {
            return collections.Count;
        }
    }

    public List<HidElement> Buttons {
        get {
            return buttons;
        }
    }

    public int StickCount {
        get {
            return sticks.Count;
        }
    }

    /// <summary>
    /// An out-of-range index, negative or past the end, returns null rather than throwing.
    /// </summary>
    public HidDeviceElementSet GetStick(int index) {
        if(index < 0 || index >= sticks.Count) return null;
        return sticks[index];
    }

    public void ProcessInputReport(HidValueQueue queue) {
    }

    /************************/
    /***** Enumeration *****/
    /**********************/

    private void FindCollections() {
        // A device with no elements still gets one collection, the empty list itself. Parsing it
        // yields nothing, so IsConnected is false and Create disposes the object and returns null.
        List<HidElement> elements = hidDevice.Elements;
        if(elements.Count == 0) {
            collections.Add(elements);
            return;
        }

        // Only top-level elements are scanned; each match becomes its own one-element collection,
        // and its children are reached later by ParseCollection's recursion.
        for(int i = 0; i < elements.Count; i++) {
            HidElement element = elements[i];
            uint usagePage = element.Usage.UsagePage;
            uint usage = element.Usage.UsageId;

            // Only desktop elements (joysticks, gamepads, multi-axis controllers)
            if(usagePage != HidUsageClassifier.GenericDesktopPage) continue;
            if(usage != 4u && usage != 5u && usage != 8u) continue;

            List<HidElement> collection = new List<HidElement>();
            collection.Add(element);
            collections.Add(collection);
        }
    }

    /// <summary>
    /// Recursion gives every nested collection its own HidDeviceElementSet, so one device can
    /// produce several sticks. A child's stick is added before its parent's, because the parent
    /// only adds at the end. Buttons from every level go into the one shared list.
    /// </summary>
    private void ParseCollection(List<HidElement> elements) {
        bool found = false;
        HidDeviceElementSet newStick = new HidDeviceElementSet();

        // Parse each element
        for(int i = 0; i < elements.Count; i++) {
            HidElement element = elements[i];
            uint usagePage = element.Usage.UsagePage;
            uint usage = element.Usage.UsageId;
            List<HidElement> children = element.Children;

            // Check for branch elements (also catches collections inside other collections)
            if(children.Count > 0) {
                // The branch element itself is never tried as an axis, POV or button; only leaves
                // are classified.
                ParseCollection(children);
                continue;
            }

            // Skip pointer elements
            if(usagePage == 1u && usage == 1u) continue;

            // Search for axes and POVs
            if(newStick.TryAddElement(element)) {
                found = true;
                continue;
            }

            // Search for buttons
            if(HidUsageClassifier.IsButtonUsage((ushort)usagePage, (ushort)usage)) {
                buttons.Add(element);
            }
        }

        // A level that contributed only buttons adds no empty stick.
        if(found) sticks.Add(newStick);
    }

    /// <summary>
    /// Rumble is only enabled for services that conform to one of the two named controller classes
    /// and report a non-zero AxisCount. Any other outcome, including an exception, marks the
    /// attempt as failed and cleans up.
    /// </summary>
    private void InitializeForceFeedback() {
        ForceFeedbackCapabilities data = default(ForceFeedbackCapabilities);
        System.IntPtr deviceRef = System.IntPtr.Zero;
        bool failed = false;
        try {

            // Get Force Feedback capabilities
            if(ForceFeedbackInterop.FFIsForceFeedback(hidDevice.DeviceService) == 0) {
                if(ForceFeedbackInterop.FFCreateDevice(hidDevice.DeviceService, ref deviceRef) != 0) {
                    failed = true;
                } else {
                    if(deviceRef == System.IntPtr.Zero) throw new System.Exception("ffDeviceRef was null!");
                    if(ForceFeedbackInterop.FFDeviceGetForceFeedbackCapabilities(deviceRef, out data) != 0) {
                        failed = true;
                    } else {
                        // Check if it's an Xbox360ControllerClass or a Wireless360Controller (Xbox360Controller.kext)
                        if(IOKitNative.IOObjectConformsTo(hidDevice.DeviceService, "Xbox360ControllerClass") ||
                            IOKitNative.IOObjectConformsTo(hidDevice.DeviceService, "Wireless360Controller")) {

                            // Check number of motors
                            if(data.AxisCount != 0U) {
                                forceFeedbackDevice = new HidRumbleDevice(deviceRef, data);
                            } else {
                                Rewired.Logger.LogWarning(
                                    "Detected a force-feedback capable XBox-compatible gamepad with an invalid motor count. " +
                                    "Vibration will be disabled. Make you have installed the latest version of 360Controller driver."
                                );
                            }
                        }
                        // A force-feedback-capable device of any other class also ends here as
                        // failed, so its device reference is released below.
                        if(forceFeedbackDevice == null) failed = true;
                    }
                }
            }
        } catch(System.Exception) {
            failed = true;
        }

        // If a wrapper exists it is disposed instead of releasing the raw reference; otherwise a
        // non-zero deviceRef is released, and errors from the release are ignored.
        if(failed) {
            if(forceFeedbackDevice != null) {
                forceFeedbackDevice.Dispose();
                forceFeedbackDevice = null;
            } else {
                if(deviceRef != System.IntPtr.Zero) {
                    try {
                        ForceFeedbackInterop.FFReleaseDevice(deviceRef);
                    } catch {}
                }
            }
        }
    }

    // Value converters

    int ConvertValue(HidElement element, int value, bool isButton) {
        value = element.ApplySignCorrection(value);

        int newMin;
        int newMax;
        if(isButton) {
            newMin = 0;
            newMax = 65536;
        } else {
            newMin = -65536;
            newMax = 65536;
        }

        int newRange = newMax - newMin;
        long oldRange = element.LogicalMax - element.LogicalMin;
        // The product is worked out in long because oldRange is long, and the division truncates
        // toward zero before newMin is added.
        return (int)((value - element.LogicalMin) * newRange / oldRange) + newMin;
    }

    /// <summary>
    /// Values outside the logical range, such as a hat's centered or null state, return -1.
    /// Otherwise 36000 is split into equal steps, one per logical value. For example, with min 0
    /// and max 7 each step is 4500, so a value of 2 gives 9000.
    /// </summary>
    int ConvertPovValue(HidElement element, int value) {
        // Convert pov logical value to direction
        int max = (int)element.LogicalMax;
        int min = (int)element.LogicalMin;
        if(value < min || value > max) return -1;
        return 36000 / (max - min + 1) * (value - min);
    }

    // Specialized device element getters

    bool TryGetXAxis(out int stickIndex, out HidElement element, uint cookie) {
        stickIndex = 0;
        element = null;
        for(int i = 0; i < sticks.Count; i++) {
            HidElement axis = sticks[i].XAxisElement;
            if(axis != null && axis.Cookie == cookie) {
                stickIndex = i;
                element = axis;
                return true;
            }
        }
        return false;
    }

    bool TryGetYAxis(out int stickIndex, out HidElement element, uint cookie) {
        stickIndex = 0;
        element = null;
        for(int i = 0; i < sticks.Count; i++) {
            HidElement axis = sticks[i].YAxisElement;
            if(axis == null) continue;
            if(axis.Cookie == cookie) {
                stickIndex = i;
                element = axis;
                return true;
            }
        }

        // Nothing found
        return false;
    }

    /// <summary>
    /// axisIndex is the position within one stick's other-axis list, not a count across sticks.
    /// </summary>
    bool TryGetOtherAxis(out int stickIndex, out int axisIndex, out HidElement element, uint cookie) {
        stickIndex = 0;
        axisIndex = 0;
        element = null;
        for(int i = 0; i < sticks.Count; i++) {
            HidDeviceElementSet stick = sticks[i];
            for(int j = 0; j < stick.OtherAxisCount; j++) {
                HidElement axis = stick.GetOtherAxis(j);
                if(axis != null && axis.Cookie == cookie) {
                    stickIndex = i;
                    axisIndex = j;
                    element = axis;
                    return true;
                }
            }
        }

        // Nothing found
        return false;
    }

    bool TryGetPov(out int stickIndex, out int povIndex, out HidElement element, uint cookie) {
        stickIndex = 0;
        povIndex = 0;
        element = null;
        for(int i = 0; i < sticks.Count; i++) {
            HidDeviceElementSet stick = sticks[i];
            for(int j = 0; j < stick.PovCount; j++) {
                HidElement pov = stick.GetPov(j);
                if(pov != null && pov.Cookie == cookie) {
                    stickIndex = i;
                    povIndex = j;
                    element = pov;
                    return true;
                }
            }
        }

        // Nothing found
        return false;
    }

    // Create Element Collection

    private List<HidElement> GetAllElementsList() {
        List<HidElement> elements = new List<HidElement>();

        // sticks
        for(int i = 0; i < sticks.Count; i++) {
            elements.AddRange(sticks[i].GetAllElements());
        }

        // buttons
        elements.AddRange(buttons);

        return elements;
    }

    /// <summary>
    /// Builds a readable dump of the device, each stick's Describe text, and each button's usage
    /// page, usage (in decimal and hex) and cookie.
    /// </summary>
    string DiagnosticGetElementList() {
        string s = hidDevice == null ? string.Empty : hidDevice.ToString();
        s += "Stick Count = " + StickCount + "\n";

        for(int i = 0; i < sticks.Count; i++){
            s += "Stick " + i + ":\n";
            s += sticks[i].Describe();
        }

        s += "Button Count = " + ButtonCount + "\n";
        for(int i = 0; i < buttons.Count; i++){
            s += "Button " + i + "\n    usagePage = " + buttons[i].Usage.UsagePage + " (0x" + buttons[i].Usage.UsagePage.ToString("x") + ")\n    usage = " + buttons[i].Usage.UsageId + " (0x" + buttons[i].Usage.UsageId.ToString("x") + ")\n    cookie = " + buttons[i].Cookie + "\n";
        }
        return s;
    }

    /// <summary>
    /// Requires the base to be connected, the object not yet disposed, and at least one stick with
    /// elements or one non-null button. The null checks matter because Dispose sets the lists to
    /// null.
    /// </summary>
    public override bool IsConnected {
        get {
            if(!base.IsConnected) return false;
            if(disposed) return false;
            if(sticks != null) {
                for(int i = 0; i < sticks.Count; i++) {
                    if(sticks[i] != null && sticks[i].HasElements) return true;
                }
            }
            if(buttons != null) {
                for(int i = 0; i < buttons.Count; i++) {
                    if(buttons[i] != null) return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Two generic joysticks match only when the base comparison passes and both have the same
    /// number of sticks; a joystick of any other subclass never matches.
    /// </summary>
    public override bool Matches(HidJoystick other, bool strict) {
        // Call base first or anything that can't be matched will match!
        if(!base.Matches(other, strict)) return false;
        GenericHidJoystick o = other as GenericHidJoystick;
        if(o == null) return false;
        if(StickCount != o.StickCount) return false;
        return true;
    }

    public override void SetElementChangedDelegate(ElementChangedCallback callback) {
        elementChangedCallback = callback;
    }

    /// <summary>
    /// Pushes the current value of every element through the callback, using the same conversions
    /// and the same stick and index numbering as the report path.
    /// </summary>
    public override void UpdateValueOfAllElements() {
        // Update all buttons
        for(int i = 0; i < buttons.Count; i++) {
            // Converted as the report path converts them: pressure buttons to the button range, others to 0 or 1.
            int value = hidDevice.GetElementValue(buttons[i]);
            elementChangedCallback.ElementValueChanged_Button(this, i, buttons[i].IsSpecialRange ? ConvertValue(buttons[i], value, true) : (value > 0 ? 1 : 0));
        }

        for(int d = 0; d < sticks.Count; d++) {
            HidDeviceElementSet stick = sticks[d];

            // X Axis
            if(stick.XAxisElement != null) {
                HidElement axis = stick.XAxisElement;
                elementChangedCallback.ElementValueChanged_XAxis(this, d, ConvertValue(axis, hidDevice.GetElementValue(axis), false));
            }

            // Y Axis
            if(stick.YAxisElement != null) {
                HidElement axis = stick.YAxisElement;
                elementChangedCallback.ElementValueChanged_YAxis(this, d, ConvertValue(axis, hidDevice.GetElementValue(axis), false));
            }

            // Other Axes
            for(int j = 0; j < stick.OtherAxisCount; j++) {
                HidElement axis = stick.GetOtherAxis(j);
                elementChangedCallback.ElementValueChanged_OtherAxis(this, d, j, ConvertValue(axis, hidDevice.GetElementValue(axis), false));
            }

            // Update all pov elements
            for(int j = 0; j < stick.PovCount; j++) {
                HidElement pov = stick.GetPov(j);
                elementChangedCallback.ElementValueChanged_Pov(this, d, j, ConvertPovValue(pov, hidDevice.GetElementValue(pov)));
            }
        }
    }

    /// <summary>
    /// Out-of-range indexes report false; otherwise this reads the same IsSpecialRange flag that
    /// selects scaled or 0/1 button values.
    /// </summary>
    public override bool IsButtonPressureSensitive(int index) {
        if(index < 0 || index >= ButtonCount) return false;
        return Buttons[index].IsSpecialRange;
    }

    /// <summary>
    /// The base update runs first, then the rumble device, if one exists, gets its own update.
    /// </summary>
    public override void Update(Rewired.UpdateLoopType updateLoop) {
        base.Update(updateLoop);
        if(forceFeedbackDevice != null) forceFeedbackDevice.Update();
    }

    public override ElementInfo Elements { get { return ElementInfo.Generic; } }
    public override Rewired.InputSource Source { get { return Rewired.InputSource.OSX; } }

    public override int ButtonCount { get { return buttons.Count; } }
    /// <summary>
    /// Sums each non-null stick's ElementCount; an empty stick list gives 0.
    /// </summary>
    public override int AxisCount {
        get {
            int count = 0;
            for(int i = 0; i < StickCount; i++) {
                HidDeviceElementSet stick = sticks[i];
                if(stick == null) continue;
                count += stick.ElementCount;
            }
            return count;
        }
    }

    /// <summary>
    /// Sums PovCount across the non-null sticks.
    /// </summary>
    public override int HatCount {
        get {
            int count = 0;
            for(int i = 0; i < StickCount; i++) {
                HidDeviceElementSet stick = sticks[i];
                if(stick == null) continue;
                count += stick.PovCount;
            }
            return count;
        }
    }

    public override int VibrationMotorCount {
        get {
            if(forceFeedbackDevice == null) return 0;
            return forceFeedbackDevice.MotorCount;
        }
    }
    /// <summary>
    /// Rumble is exposed only when the force-feedback object also implements IVibrationDevice; the
    /// two methods below cast only after this check passes.
    /// </summary>
    public override bool SupportsVibration { get { return forceFeedbackDevice is IVibrationDevice; } }

    public override void SetVibration(int motorIndex, float motorLevel, bool stopExistingVibration) {
        if(!SupportsVibration) return;
        ((IVibrationDevice)forceFeedbackDevice).SetVibration(motorIndex, motorLevel, stopExistingVibration);
    }
    public override void StopVibration() {
        if(!SupportsVibration) return;
        ((IVibrationDevice)forceFeedbackDevice).StopVibration();
    }

    /// <summary>
    /// Drains every queued value. Each cookie is tested against X axes, then Y axes, then other
    /// axes, then POVs, then buttons, and only the first kind that matches is reported. Unmatched
    /// cookies are dropped, but their results are still released.
    /// </summary>
    private void OnInputReportResult(HidValueQueue queue) {
        if(queue == null) return;

        HidValueHandle result = default(HidValueHandle);
        while(queue.TryReadValue(ref result)) {

            // Find matching element by cookie
            uint cookie = result.Cookie;
            int value = result.IntegerValue;
            int stickIndex;
            int index;
            HidElement element;

            if(TryGetXAxis(out stickIndex, out element, cookie)) {
                // X Axis
                elementChangedCallback.ElementValueChanged_XAxis(this, stickIndex, ConvertValue(element, value, false));
            } else if(TryGetYAxis(out stickIndex, out element, cookie)) {
                // Y Axis
                elementChangedCallback.ElementValueChanged_YAxis(this, stickIndex, ConvertValue(element, value, false));
            } else if(TryGetOtherAxis(out stickIndex, out index, out element, cookie)) {
                // Other Axes
                elementChangedCallback.ElementValueChanged_OtherAxis(this, stickIndex, index, ConvertValue(element, value, false));
            } else if(TryGetPov(out stickIndex, out index, out element, cookie)) {
                // POV
                elementChangedCallback.ElementValueChanged_Pov(this, stickIndex, index, ConvertPovValue(element, value));
            } else {
                // Buttons
                for(int i = 0; i < buttons.Count; i++) {
                    HidElement button = buttons[i];
                    if(cookie != button.Cookie) continue;
                    if(button.IsSpecialRange) {
                        // Pressure-sensitive. Convert value to button range
                        elementChangedCallback.ElementValueChanged_Button(this, i, ConvertValue(button, value, true));
                    } else {
                        // Not pressure sensitive. Convert to boolean (0 or 1).
                        elementChangedCallback.ElementValueChanged_Button(this, i, value > 0 ? 1 : 0);
                    }
                    // Stops at the first button with this cookie, so a duplicate cookie later in
                    // the list is never reported.
                    break;
                }
            }

            // Each result is released after it is dispatched and before the next read reuses the
            // same handle.
            result.Release();
        }
    }

    /// <summary>
    /// The finalizer passes false, so only the disposed flag and the base cleanup run; managed
    /// members are left untouched.
    /// </summary>
    ~GenericHidJoystick() {
        Dispose(false);
    }

    /// <summary>
    /// The disposed flag makes repeated calls do nothing. An explicit dispose unsubscribes from
    /// reports, clears the lists that IsConnected checks for null, and disposes any force-feedback
    /// object before the base cleans up.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if(disposed) return;
        if(disposing) {
            if(hidDevice != null) {
                hidDevice.InputReportReceived -= OnInputReportResult;
            }
            collections = null;
            sticks = null;
            buttons = null;
            if(forceFeedbackDevice != null) {
                forceFeedbackDevice.Dispose();
            }
        }
        disposed = true;
        base.Dispose(disposing);
    }

    /// <summary>
    /// Returns null for a null device, for a construction failure, and for a device that parses to
    /// no usable sticks or buttons; in the last case the new object is disposed first.
    /// </summary>
    public static GenericHidJoystick Create(HidDevice hidDevice) {
        if(hidDevice == null) return null;
        GenericHidJoystick result;
        try {
            GenericHidJoystick joystick = new GenericHidJoystick(hidDevice);
            if(joystick.IsConnected) {
                result = joystick;
            } else {
                joystick.Dispose();
                result = null;
            }
        } catch {
            result = null;
        }
        return result;
    }
}
