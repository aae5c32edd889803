/*
 * Keeps a list of attached HID game controllers, read through IOKit, in step with the hardware,
 * and passes their element changes on to delegates the caller supplies. RefreshJoysticks gathers
 * joystick, game pad and multi-axis devices through GetAllDevices and reuses any held joystick
 * whose instance GUID matches. Other devices get a new joystick from CreateJoystick, which tries a
 * custom driver first when enabled and otherwise builds a generic one. The refresh then starts
 * listening on the new joysticks, disposes the ones no longer present and publishes an array
 * sorted by id. Joysticks report changes back through the ElementValueChanged_* methods, which
 * forward them with a numeric element-kind code. CleanUp, used by Dispose, disposes every held
 * joystick and clears the array.
 */
using System;
using System.Collections.Generic;

internal sealed partial class JoystickManager : System.IDisposable, ElementChangedCallback
{
    /// <summary>
    /// Array published by ResizeJoysticks and sorted by id. It is null before the first refresh and
    /// after CleanUp. The Joysticks property returns this same array, not a copy.
    /// </summary>
    private HidJoystick[] joysticks;
    /// <summary>
    /// Mirrors joysticks.Length and bounds the loops over the array, so it must change together
    /// with the array, as ResizeJoysticks and CleanUp do.
    /// </summary>
    private int joystickCount;
    /// <summary>
    /// When true, CreateJoystick first looks for a custom driver by vendor and product id, and it
    /// may accept devices whose primary usage is not a joystick.
    /// </summary>
    private readonly bool useCustomDrivers;
    private ElementChangedHandler joystickElementChangedCallback;
    private DeviceAttachedHandler joystickAttachedCallback;
    private DeviceDetachedHandler joystickDetachedCallback;
    /// <summary>
    /// Set once by Dispose(bool), so later Dispose calls do nothing further.
    /// </summary>
    private bool disposed;

    public HidJoystick[] Joysticks
    {
        get
        {
            return joysticks;
        }
    }

    public int JoystickCount
    {
        get
        {
            return joystickCount;
        }
    }

    /// <summary>
    /// Only stores the settings and delegates, and any delegate may be null. No devices are listed
    /// until RefreshJoysticks is called.
    /// </summary>
    public JoystickManager(bool useCustomDrivers, ElementChangedHandler joystickElementChangedCallback, DeviceAttachedHandler joystickAttachedCallback, DeviceDetachedHandler joystickDetachedCallback)
    {
        this.useCustomDrivers = useCustomDrivers;
        this.joystickElementChangedCallback = joystickElementChangedCallback;
        this.joystickAttachedCallback = joystickAttachedCallback;
        this.joystickDetachedCallback = joystickDetachedCallback;
    }

    public void RefreshJoysticks()
    {
        try {
            // Holds both the reused joysticks (matched by GUID against the current array) and
            // newly created ones, already sorted by id.
            List<HidJoystick> usedJoysticks = ConvertToUsedJoysticks();
            HidJoystick[] originalJoysticks = this.joysticks;
            // On the first refresh, an empty original array makes every used joystick count as
            // new.
            if(originalJoysticks == null) {
                originalJoysticks = new HidJoystick[0];
            }
            var newJoysticks = new List<HidJoystick>();
            // Start listening to joysticks that were not in the original array
            foreach(var joystick in usedJoysticks) {
                newJoysticks.Add(joystick);
                bool isNew = true;
                // This is a reference comparison, and reused joysticks are the very objects from
                // the current array, so only freshly created instances fail to match. Example: the
                // array holds A and B, and the used list returns A and a new C, so only C gets the
                // delegate and starts listening.
                for(int i = 0; i < originalJoysticks.Length; i++) {
                    if(originalJoysticks[i] == joystick) {
                        isNew = false;
                        break;
                    }
                }
                if(!isNew) continue;
                // The delegate is set before StartListening so that the first change events
                // already reach this manager's ElementValueChanged_* methods.
                joystick.SetElementChangedDelegate(this);
                joystick.StartListening();
            }
            // Look for removed devices
            for(int i = 0; i < originalJoysticks.Length; i++) {
                // In the example above, B is missing from newJoysticks and is disposed here, while
                // A is kept.
                var instance = originalJoysticks[i];
                if(instance == null) continue;
                bool found = false;
                foreach(var newInstance in newJoysticks) {
                    if(newInstance == instance) {
                        found = true;
                        break;
                    }
                }
                if(found) continue;
                instance.Dispose();
            }
            // Sort the joysticks by id so Joystick slot retention is based on Joystick id
            newJoysticks.Sort(HidJoystick.CompareById);
            // The array is replaced only at this final step, so an exception earlier in the
            // refresh leaves the previous array in place. Callers holding the old Joysticks array
            // keep that snapshot.
            ResizeJoysticks(newJoysticks.ToArray());
        } catch(Exception) {
            Rewired.Logger.LogError("Encountered an exception during joystick refresh!");
        }
    }

    public void UpdateAllJoystickValues()
    {
        // Polls every held joystick for all of its elements. Slots may be null and are skipped.
        for(int i = 0; i < joystickCount; i++) {
            var joystick = joysticks[i]; // get the joystick
            if(joystick == null) continue;
            joystick.UpdateValueOfAllElements();
        }
    }

    public void OnJoystickAttached()
    {
        // A null attach delegate makes this a no-op. The detach forwarder below works the same
        // way.
        if(joystickAttachedCallback != null) joystickAttachedCallback();
    }

    public void OnJoystickDetached()
    {
        if(joystickDetachedCallback != null) joystickDetachedCallback();
    }

    /// <summary>
    /// The ElementValueChanged_* methods are the callback set on each joystick in RefreshJoysticks.
    /// Each one passes a fixed kind code as the second argument: 0 for X axes, 1 for Y axes, 2 for
    /// other axes, 3 for POVs and 4 for buttons. X and Y send their axis index with a sub-index of
    /// 0.
    /// </summary>
    public void ElementValueChanged_XAxis(IControllerDevice joystick, int axisIndex, int value)
    {
        if(joystickElementChangedCallback != null) joystickElementChangedCallback(joystick, 0, axisIndex, 0, value);
    }

    public void ElementValueChanged_YAxis(IControllerDevice joystick, int axisIndex, int value)
    {
        if(joystickElementChangedCallback != null) joystickElementChangedCallback(joystick, 1, axisIndex, 0, value);
    }

    /// <summary>
    /// Other axes and POVs pass both index and subIndex straight through.
    /// </summary>
    public void ElementValueChanged_OtherAxis(IControllerDevice joystick, int index, int subIndex, int value)
    {
        if(joystickElementChangedCallback != null) joystickElementChangedCallback(joystick, 2, index, subIndex, value);
    }

    public void ElementValueChanged_Pov(IControllerDevice joystick, int index, int subIndex, int value)
    {
        if(joystickElementChangedCallback != null) joystickElementChangedCallback(joystick, 3, index, subIndex, value);
    }

    public void ElementValueChanged_Button(IControllerDevice joystick, int buttonIndex, int value)
    {
        // Buttons send 0 in the index slot and the button index in the sub-index slot.
        if(joystickElementChangedCallback != null) joystickElementChangedCallback(joystick, 4, 0, buttonIndex, value);
    }

    /// <summary>
    /// Walks the devices backwards so that RemoveAt(i) never shifts entries that have not been
    /// visited yet. A device is either matched to a held joystick or turned into a new one, and any
    /// device handle that is not kept is disposed.
    /// </summary>
    private List<HidJoystick> ConvertToUsedJoysticks()
    {
        var devices = GetAllDevices();
        var usedInstances = new List<HidJoystick>();
        for(int i = devices.Count - 1; i >= 0; i--) {
            var device = devices[i];
            if(device == null) continue;
            // Identity across refreshes is the InstanceGuid, so a device whose GUID is already
            // held maps to the existing joystick object.
            int instanceIndex = IndexOfJoystick(joysticks, device.InstanceGuid);
            if(instanceIndex < 0) {
                var instance = CreateJoystick(device);
                if(instance == null) {
                    // CreateJoystick rejected the device, so its handle is released instead of
                    // kept.
                    device.Dispose();
                    devices.RemoveAt(i);
                    continue;
                }
                usedInstances.Add(instance);
            } else {
                // The existing joystick keeps its own device, so this second handle for the same
                // GUID is released.
                device.Dispose();
                devices.RemoveAt(i);
                usedInstances.Add(joysticks[instanceIndex]);
            }
        }
        usedInstances.Sort(HidJoystick.CompareById);
        return usedInstances;
    }

    /// <summary>
    /// Drops any device whose DeviceService has already been seen. Order matters: joysticks claim
    /// services first, then game pads, then multi-axis devices, so a device listed under several
    /// usages survives under the first one. Within a list, walking backwards lets the higher index
    /// keep the service. Example: joysticks [J1 service 10, J2 service 10] gives i=1, where J2
    /// records 10, then i=0, where J1 is disposed and removed.
    /// </summary>
    private List<HidDevice> GetAllDevices()
    {
        // Prepares the filter that CopyDeviceList checks through
        // IgnoredDeviceFilter.IsDeviceIgnored.
        IgnoredDeviceFilter.Initialize();
        List<HidDevice> joystickDevices = GetDevicesForUsage(1u, 4u, false); // Generic Desktop / Joystick
        List<HidDevice> gamepadDevices = GetDevicesForUsage(1u, 5u, false); // Generic Desktop / Game Pad
        List<HidDevice> multiAxisDevices = GetDevicesForUsage(1u, 8u, false); // Generic Desktop / Multi-axis Controller
        var services = new List<uint>();
        // Remove devices that share a service with a device already found
        for(int i = joystickDevices.Count - 1; i >= 0; i--) {
            // Null entries stay in the lists and are skipped again when merging.
            if(joystickDevices[i] == null) continue;
            if(!services.Contains(joystickDevices[i].DeviceService)) {
                services.Add(joystickDevices[i].DeviceService);
                continue;
            }
            joystickDevices[i].Dispose();
            joystickDevices.RemoveAt(i);
        }
        for(int i = gamepadDevices.Count - 1; i >= 0; i--) {
            if(gamepadDevices[i] == null) continue;
            if(!services.Contains(gamepadDevices[i].DeviceService)) {
                services.Add(gamepadDevices[i].DeviceService);
                continue;
            }
            gamepadDevices[i].Dispose();
            gamepadDevices.RemoveAt(i);
        }
        for(int i = multiAxisDevices.Count - 1; i >= 0; i--) {
            if(multiAxisDevices[i] == null) continue;
            if(!services.Contains(multiAxisDevices[i].DeviceService)) {
                services.Add(multiAxisDevices[i].DeviceService);
                continue;
            }
            multiAxisDevices[i].Dispose();
            multiAxisDevices.RemoveAt(i);
        }
        // Capacity is the sum of the counts, but nulls are skipped, so the result can be smaller.
        // The final sort by id makes the output order independent of the order the lists are
        // merged in.
        var result = new List<HidDevice>(joystickDevices.Count + gamepadDevices.Count + multiAxisDevices.Count);
        for(int i = 0; i < joystickDevices.Count; i++) {
            if(joystickDevices[i] == null) continue;
            result.Add(joystickDevices[i]);
        }
        for(int i = 0; i < gamepadDevices.Count; i++) {
            if(gamepadDevices[i] == null) continue;
            result.Add(gamepadDevices[i]);
        }
        for(int i = 0; i < multiAxisDevices.Count; i++) {
            if(multiAxisDevices[i] == null) continue;
            result.Add(multiAxisDevices[i]);
        }
        result.Sort(HidDevice.CompareById);
        return result;
    }

    /// <summary>
    /// Walks the IOKit services that match the dictionary and appends a HidDevice for each
    /// interface through CopyDeviceList. The sorted result is returned.
    /// </summary>
    private List<HidDevice> CopyIOHIDDevices(System.IntPtr matchingDictionary, bool requireLocationId)
    {
        // Get HID devices
        uint iterator = 0u;
        var result = new List<HidDevice>();
        try {
            IOKitNative.IOServiceGetMatchingServices(0u, matchingDictionary, out iterator); // iterator is passed out
            // A zero iterator means nothing was matched. The finally block then skips the release
            // because the iterator is zero.
            if(iterator == 0u) return new List<HidDevice>();
            uint device;
            while((device = IOKitNative.IOIteratorNext(iterator)) != 0u) {
                try {
                    // An exception for one device is swallowed so the scan goes on. The release
                    // below runs either way because it sits after the try/catch.
                    CopyDeviceList(device, requireLocationId, result);
                } catch {}
                // Be sure to free the device
                IOKitNative.IOObjectRelease(device);
            }
            result.Sort(HidDevice.CompareById);
        } finally {
            // Released in finally so the iterator is freed even if enumeration throws.
            if(iterator != 0u) IOKitNative.IOObjectRelease(iterator);
        }
        return result;
    }

    /// <summary>
    /// Builds interface 0 first and applies the filters to it, then builds one HidDevice for each
    /// further interface. The whole group is added only if at least one member has elements,
    /// otherwise every member is disposed. Example: with InterfaceCount 3 where only interface 1
    /// has elements, all three are added.
    /// </summary>
    private void CopyDeviceList(uint device, bool requireLocationId, List<HidDevice> list)
    {
        if(list == null) list = new List<HidDevice>();
        HidDevice item = HidDevice.Create(device, 0);
        if(item == null) return;
        // The location-id and ignore-list checks only apply when SteamControllerTypeValue is None.
        // Other devices are kept regardless.
        if(item.SteamControllerTypeValue == SteamControllerType.None) {
            // Devices with a LocationId of 0 are rejected only when the caller asks for a location
            // id.
            if(requireLocationId && item.LocationId == 0L) { item.Dispose(); return; }
            if(IgnoredDeviceFilter.IsDeviceIgnored((ushort)item.VendorId, (ushort)item.ProductId)) { item.Dispose(); return; }
        }
        // Create and add items for each interface
        bool hasElements = false;
        var items = new List<HidDevice>();
        items.Add(item);
        hasElements |= item.HasElements;
        int interfaceCount = item.InterfaceCount;
        // Interface 0 is the item above, so the loop starts at 1. A null interface is skipped
        // without failing the group.
        for(int i = 1; i < interfaceCount; i++) {
            var interfaceItem = HidDevice.Create(device, i);
            if(interfaceItem == null) continue;
            items.Add(interfaceItem);
            hasElements |= interfaceItem.HasElements;
        }
        if(!hasElements) {
            foreach(var i in items) i.Dispose();
            return;
        }
        foreach(var i in items) {
            list.Add(i);
        }
    }

    /// <summary>
    /// With useCustomDrivers false, a non-joystick usage returns null at once. With it true, a
    /// device whose vendor and product have a driver becomes a CustomHidJoystick whatever its
    /// usage. A device with no driver returns null if it is not a joystick and becomes a generic
    /// joystick if it is.
    /// </summary>
    private HidJoystick CreateJoystick(HidDevice device)
    {
        if(device == null) return null;
        bool isNotJoystick = device.PrimaryUsagePage != HidUsageClassifier.GenericDesktopPage || !HidUsageClassifier.GenericDesktop.IsJoystick(device.PrimaryUsage);
        if(isNotJoystick && !useCustomDrivers) return null;
        try {
            if(useCustomDrivers) { // device is handled by custom drivers
                int driverId = Rewired.HID.Drivers.HIDDeviceDriver.FindDriverId(device.VendorId, device.ProductId);
                if(driverId >= 0) {
                    // The custom joystick and the driver's init arguments share this one handler,
                    // which wraps device.WriteReport.
                    var newWriteReportHandler = new Rewired.HID.HidOutputReportHandler(new Rewired.HID.HidOutputReportHandler.WriteReportDelegate(device.WriteReport)); // create a write report handler for this device
                    // The mode is switched to Output before the driver is built. If a later step
                    // throws, the check below resets it to Input before the generic joystick is
                    // created.
                    device.Mode = HidDevice.DeviceMode.Output;
                    var driver = Rewired.HID.Drivers.HIDDeviceDriver.GetDriver(driverId, new Rewired.HID.Drivers.HIDDeviceDriver.InitArgs(
                        Rewired.ReInput.configVars.updateLoop,
                        device.ConnectionType,
                        65535,
                        -65535,
                        -1,
                        4500,
                        device.MaxInputReportSize,
                        device.MaxOutputReportSize,
                        new Func<Rewired.HID.OutputReport, bool>(device.WriteReport),
                        new Action<Rewired.HID.OutputReport>(newWriteReportHandler.WriteReport)
                    ));
                    if(driver != null) {
                        var instance = CustomHidJoystick.Create(device, driver, newWriteReportHandler);
                        // Throwing here lands in the empty catch, so a failed build falls through
                        // to the generic joystick.
                        if(instance == null) throw new Exception(); // create failed
                        return instance;
                    }
                }
                // Reached when no driver id exists or GetDriver returned null. Non-joystick
                // devices have no fallback in that case.
                if(isNotJoystick) return null;
            }
        } catch {
        }
        // Reached for a joystick when custom drivers are off, for a joystick with no driver, or
        // after any exception in the driver path. In that last case it is reached whatever the
        // device's usage.
        if(device.Mode != HidDevice.DeviceMode.Input) device.Mode = HidDevice.DeviceMode.Input; // device handled by native driver
        // Create a new joystick instance
        return GenericHidJoystick.Create(device);
    }

    private void ResizeJoysticks(HidJoystick[] joysticks)
    {
        // RefreshJoysticks always passes a new array from ToArray, so from there the swap always
        // happens.
        if(this.joysticks == joysticks) return;
        this.joysticks = joysticks;
        this.joystickCount = this.Joysticks.Length;
    }

    private int IndexOfJoystick(IControllerDevice joystick)
    {
        if(joysticks == null) return -1; // array is null
        // A linear reference search limited to joystickCount.
        for(int i = 0; i < joystickCount; i++) {
            if(joysticks[i] == joystick) return i;
        }
        return -1;
    }

    private int IndexOfJoystick(HidJoystick[] joysticks, Guid deviceUniqueIdentifier)
    {
        if(joysticks == null) return -1;
        // Searches the full length of the given array rather than joystickCount, skipping null
        // slots. It returns -1 for a null array or no match.
        for(int i = 0; i < joysticks.Length; i++) {
            if(joysticks[i] == null) continue;
            if(joysticks[i].InstanceGuid == deviceUniqueIdentifier) return i;
        }
        return -1;
    }

    private void Init()
    {
        // CleanUp disposes the held joysticks first, so the refresh finds no GUID matches and
        // creates every joystick anew.
        CleanUp();
        RefreshJoysticks();
    }

    private void CleanUp()
    {
        // After this loop the array is dropped, so Joysticks returns null and the loops over it
        // see a count of 0.
        for(int i = 0; i < joystickCount; i++) {
            var j = joysticks[i];
            if(j == null) continue;
            j.Dispose();
        }
        joysticks = null;
        joystickCount = 0;
    }

    ~JoystickManager()
    {
        // The finalizer passes false, which skips CleanUp, so held joysticks are not touched from
        // the finalizer. Only the disposed flag is set.
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        // Finalization is suppressed after cleanup because the finalizer would have nothing left
        // to do.
        System.GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if(disposed) return;
        if(disposing) {
            CleanUp();
        }
        disposed = true;
    }
}
