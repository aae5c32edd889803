/*
 * Presents a wrapped HID device as a joystick. Subclasses supply the element counts, element
 * callbacks, pressure sensitivity and vibration. Identity and descriptive properties, updates and
 * listening calls are forwarded to the wrapped device. Each instance takes a sequential id from a
 * static counter once its device has been validated. Disposal releases the device once, and
 * Matches and CompareById let callers compare or order joysticks.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

using Rewired.HID;
using Rewired.HID.Drivers;

using Rewired;

internal abstract class HidJoystick : IDisposable, IHidDevice,  IControllerDevice {
    /// <summary>
    /// Set once per instance from GetNextInstanceId and exposed as DeviceIndex; after the counter
    /// wraps, ids repeat.
    /// </summary>
    protected readonly int instanceId;
    /// <summary>
    /// Most properties read through this reference, so it must be non-null once construction
    /// succeeds; Dispose() disposes it along with this object.
    /// </summary>
    protected readonly HidDevice hidDevice;
    /// <summary>
    /// Set by Dispose(bool), which then returns early on later calls; IsConnected reports false
    /// once it is set.
    /// </summary>
    private bool disposed = false;

    public abstract void SetElementChangedDelegate(ElementChangedCallback callback);
    public abstract void UpdateValueOfAllElements();
    public abstract bool IsButtonPressureSensitive(int buttonIndex);

    public abstract ElementInfo Elements { get; }
    public abstract InputSource Source { get; }
    public abstract int ButtonCount { get; }
    public abstract int AxisCount { get; }
    public abstract int HatCount { get; }
    public abstract bool SupportsVibration { get; }
    public abstract int VibrationMotorCount { get; }

    public abstract void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors);
    public abstract void StopVibration();

    protected HidJoystick(HidDevice hidDevice) {
        this.hidDevice = hidDevice;

        try {
            this.hidDevice = hidDevice;

            // A null device is rejected here; the catch logs a warning, runs Dispose, which finds
            // no device and only sets the flag, then rethrows, so no instance id is consumed.
            if(this.hidDevice == null) throw new ArgumentNullException();

        } catch {
            Rewired.Logger.LogWarning("Error creating HID joystick!");
            Dispose();
            throw;
        }

        // Taken only after the device check passes, so a failed construction leaves the counter
        // unchanged.
        instanceId = GetNextInstanceId();
    }
    public virtual bool IsConnected {
        get
        {
            // All three conditions must hold, so a device that reports no elements counts as
            // disconnected even before disposal.
            return !disposed && hidDevice != null && hidDevice.HasElements;
        }
    }
    /// <summary>
    /// Returns false for null. It requires equal counts, ids and names. When strict is true,
    /// LocationId must match as well.
    /// </summary>
    public virtual bool Matches(HidJoystick other, bool strict) {
        if(other == null) return false;
        if(ButtonCount != other.ButtonCount) return false;
        if(AxisCount != other.AxisCount) return false;
        if(HatCount != other.HatCount) return false;

        // Reads other.hidDevice directly, so the other joystick's device must also be non-null.
        if(hidDevice.VendorId != other.hidDevice.VendorId) return false;
        if(hidDevice.ProductId != other.hidDevice.ProductId) return false;
        if(!string.Equals(VersionNumber, other.VersionNumber)) return false;
        if(!string.Equals(SerialNumber, other.SerialNumber)) return false;
        if(!string.Equals(ProductName, other.ProductName)) return false;

        if(!string.Equals(ManufacturerName, other.ManufacturerName)) return false;

        // Without strict, two joysticks that differ only in LocationId still match.
        if (strict)
        {
            if(!string.Equals(LocationId, other.LocationId)) return false;
        }

        return true;
    }

    public int DeviceIndex {
        get { return instanceId; }
    }

    public string HardwareIdentifier {
        get {

            // warning: this id is not guaranteed to be 100% unique
            return Rewired.Utils.InputTools.FormatHardwareIdentifierString(string.Format("{0}{1}{2}{3}{4}", ReInput.currentPlatform.ToString(),
                                                                                             Source,
                                                                                             ProductName,
                                                                                             hidDevice.VendorId,
                                                                                             hidDevice.ProductId));
        }
    }

    public uint DeviceService {
        get { return hidDevice.DeviceService; }
    }

    public Rewired.HID.DeviceConnectionType ConnectionType {
        get { return hidDevice.ConnectionType; }
    }

    public string ProductName {
        get { return hidDevice.ProductName; }
    }

    public string ManufacturerName {
        get { return hidDevice.ManufacturerName; }
    }

    public int VendorId {
        get { return hidDevice.VendorId; }
    }

    public int ProductId {
        get { return hidDevice.ProductId; }
    }

    public Guid InstanceGuid {
        get { return hidDevice.InstanceGuid; }
    }

    public Guid ProductGuid {
        get { return hidDevice.ProductGuid; }
    }

    public Rewired.HID.Drivers.HIDDeviceDriver Driver {
        get { return hidDevice.Driver; }
    }

    public Rewired.Controller.Extension ControllerExtension {
        get { return hidDevice.ControllerExtension; }
    }

    public string SerialNumber {
        get { return hidDevice.SerialNumber; }
    }

    public string Transport {
        get { return hidDevice.Transport; }
    }

    public long VersionNumber {
        get { return hidDevice.VersionNumber; }
    }

    public ushort PrimaryUsagePage {
        get { return hidDevice.PrimaryUsagePage; }
    }

    public ushort PrimaryUsage {
        get { return hidDevice.PrimaryUsage; }
    }

    public long LocationId {
        get { return hidDevice.LocationId; }
    }

    public virtual void Update() {
        // Uses the update loop ReInput reports as current, then defers to the overridable
        // overload.
        Update(ReInput.currentUpdateLoop);
    }

    public virtual void Update(UpdateLoopType updateLoop) {
        hidDevice.Update(updateLoop);
    }

    public virtual void UpdateFinished() {
        hidDevice.UpdateFinished();
    }

    public virtual void StartListening() {
        hidDevice.StartListening();
    }

    public virtual void StopListening() {
        hidDevice.StopListening();
    }

    ~HidJoystick() {
        // Passes false, so the finalizer never disposes the device and only marks this object
        // disposed.
        Dispose(false);
    }

    public void Dispose() {
        Dispose(true);
        // Runs after the device is released so the finalizer will not repeat the work.
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {

        // Makes disposal idempotent: a second call, or the finalizer after an explicit Dispose,
        // does nothing.
        if(disposed) return;

        if(disposing) {
            if(hidDevice != null) hidDevice.Dispose();
        }

        disposed = true;
    }

    private static int nextInstanceId = 0;
    /// <summary>
    /// Returns the current value and then advances the counter; at int.MaxValue it resets to 0, so
    /// the ids run ..., MaxValue, 0, 1.
    /// </summary>
    private static int GetNextInstanceId() {
        int result = nextInstanceId;

        if(nextInstanceId >= int.MaxValue) {
            nextInstanceId = 0;
        } else {
            nextInstanceId++;
        }

        return result;
    }

    /// <summary>
    /// Sorts in ascending LocationId order. Using comparisons rather than subtracting the two
    /// longs avoids overflow. Both arguments must be non-null.
    /// </summary>
    public static int CompareById(HidJoystick a, HidJoystick b) {
        // Matches the Comparison<HidJoystick> shape; with LocationIds 5 and 3 it returns 1, so the
        // joystick at 3 sorts first.
        if(a.LocationId > b.LocationId) return 1;
        if(a.LocationId < b.LocationId) return -1;
        return 0;
    }
}
