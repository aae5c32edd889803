/*
 * Watches for joystick, gamepad and multi-axis controller devices through a native HID manager and
 * passes attach and removal events to a JoystickManager, which holds the device list and values.
 * The constructor registers the instance with ObjectInstanceTracker before Initialize, because the
 * tracker id is the context pointer the static native callbacks use to find the instance again.
 * The native manager is scheduled on the run loop of the constructing thread. Dispose or the
 * finalizer disposes the JoystickManager first and then undoes Initialize in Shutdown.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using Rewired;
using Rewired.Utils;
using Rewired.Utils.Attributes;
using Rewired.Utils.Classes;
using Rewired.Utils.Classes.Utility;

internal sealed class HidManager : IDisposable
{
    public static bool AsyncUpdates
    {
        get { return HidManager.asyncUpdates; }
    }

    /// <summary>
    /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one.
    /// </summary>
    public static bool Is64BitProcess
    {
        get { return IntPtr.Size == 8; }
    }

    /// <summary>
    /// Core Foundation references owned by this instance; Shutdown releases both, and runLoop holds
    /// the extra retain taken in Initialize.
    /// </summary>
    private nint hidManager = IntPtr.Zero;
    private nint runLoop = IntPtr.Zero;
    /// <summary>
    /// Static, so all instances share one value and each constructor overwrites it with its own
    /// updateAsync argument.
    /// </summary>
    private static bool asyncUpdates;
    private bool initialized;
    private JoystickManager joystickManager;
    private bool useCustomDrivers;
    /// <summary>
    /// Key in ObjectInstanceTracker, also handed to native code as the callback context.
    /// </summary>
    private readonly uint instanceId;
    /// <summary>
    /// The delegates are kept in fields so the garbage collector cannot reclaim them while native
    /// code still holds the function pointers made from them.
    /// </summary>
    private DeviceMatchedCallback deviceMatchedCallback;
    private DeviceRemovedCallback deviceRemovedCallback;

    public HidManager(bool updateAsync, bool useCustomDrivers, ElementChangedHandler elementChangedCallback, DeviceAttachedHandler attachedCallback, DeviceDetachedHandler detachedCallback)
    {
        this.instanceId = ObjectInstanceTracker.Default.Register(this);

        this.useCustomDrivers = useCustomDrivers;
        HidManager.asyncUpdates = updateAsync;

        // Created before Initialize so it is in place once the native callbacks that call into it
        // are registered.
        this.joystickManager = new JoystickManager(this.useCustomDrivers, elementChangedCallback, attachedCallback, detachedCallback);
        this.Initialize();
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    private bool disposed;
    /// <summary>
    /// The disposed flag makes repeated calls do nothing. The tracker entry is removed only on the
    /// explicit Dispose path, not from the finalizer.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        if (disposing)
        {
            ObjectInstanceTracker.Default.Unregister(this.instanceId);
        }

        if (this.joystickManager != null)
        {
            this.joystickManager.Dispose();
            this.joystickManager = null;
        }

        this.Shutdown();
        this.disposed = true;
    }

    ~HidManager()
    {
        this.Dispose(false);
    }

    public int RefreshAndGetCount()
    {
        this.joystickManager.RefreshJoysticks();
        return this.GetDeviceCount();
    }

    /// <summary>
    /// Returns 0 after disposal, because Dispose sets joystickManager to null.
    /// </summary>
    public int GetDeviceCount()
    {
        if (this.joystickManager == null)
        {
            return 0;
        }

        return this.joystickManager.JoystickCount;
    }

    /// <summary>
    /// Gives an empty array rather than null when the JoystickManager has no device array.
    /// </summary>
    public HidJoystick[] GetDevices()
    {
        return this.joystickManager.Joysticks ?? new HidJoystick[0];
    }

    /// <summary>
    /// Does nothing while asynchronous updates are on; otherwise it reads values the same way as
    /// UpdateDevices.
    /// </summary>
    public void UpdateSynchronously()
    {
        if (!HidManager.AsyncUpdates)
        {
            this.UpdateDevices();
        }
    }

    public void UpdateDevices()
    {
        this.joystickManager.UpdateAllJoystickValues();
    }

    private void Initialize()
    {
        if (this.initialized)
        {
            return;
        }

        this.hidManager = IOHidNative.IOHIDManagerCreate(CoreFoundation.NullPointer, 0U);
        // With the type callbacks the array retains each value appended, which is why each
        // dictionary is released right after it is appended.
        var inArray = CoreFoundation.CFArrayCreateMutable(CoreFoundation.NullPointer, 0, CoreFoundation.TypeArrayCallBacks);
        if (inArray == IntPtr.Zero)
        {
            Logger.LogError("Failed to create array.");
        }
        else
        {
            // For example, usage page 1 with usage 4 yields a dictionary holding both numbers; the
            // gamepad and multi-axis dictionaries below differ only in usage, 5 and 8.
            nint joystickDictionary = this.CreateMatchingDictionary(0x0001U, 0x0004U);
            if (joystickDictionary != IntPtr.Zero)
            {
                CoreFoundation.CFArrayAppendValue(inArray, joystickDictionary);
                CoreFoundation.CFRelease(joystickDictionary);
            }

            else
            {
                Logger.LogError("Failed to create joystick dictionary.");
            }

            var gamepadDictionary = this.CreateMatchingDictionary(0x0001U, 0x0005U);
            if (gamepadDictionary != IntPtr.Zero)
            {
                CoreFoundation.CFArrayAppendValue(inArray, gamepadDictionary);
                CoreFoundation.CFRelease(gamepadDictionary);
            }

            else
            {
                Logger.LogError("Failed to create gamepad dictionary.");
            }

            var multiAxisDictionary = this.CreateMatchingDictionary(0x0001U, 0x0008U);
            if (multiAxisDictionary != IntPtr.Zero)
            {
                CoreFoundation.CFArrayAppendValue(inArray, multiAxisDictionary);
                CoreFoundation.CFRelease(multiAxisDictionary);
            }

            else
            {
                Logger.LogError("Failed to create multi-axis controller dictionary.");
            }

            GC.KeepAlive(multiAxisDictionary);
        }

        // A device that matches any one dictionary in the array counts as matched.
        IOHidNative.IOHIDManagerSetDeviceMatchingMultiple(this.hidManager, inArray);
        GC.KeepAlive(inArray);
        CoreFoundation.CFRelease(inArray);
        deviceMatchedCallback = OnDeviceMatched;
        deviceRemovedCallback = OnDeviceRemoved;
        // The uint id travels as a pointer value; the callbacks convert it back with ToInt32 and a
        // uint cast to look the instance up.
        IOHidNative.IOHIDManagerRegisterDeviceMatchingCallback(this.hidManager, Marshal.GetFunctionPointerForDelegate(deviceMatchedCallback), new IntPtr((int)this.instanceId));
        IOHidNative.IOHIDManagerRegisterDeviceRemovalCallback(this.hidManager, Marshal.GetFunctionPointerForDelegate(deviceRemovedCallback), new IntPtr((int)this.instanceId));
        // Retained so the reference stays valid until Shutdown unschedules from it and releases
        // it; callbacks arrive when this thread's run loop runs.
        this.runLoop = CoreFoundation.CFRetain(CoreFoundation.CFRunLoopGetCurrent());
        IOHidNative.IOHIDManagerScheduleWithRunLoop(this.hidManager, this.runLoop, CoreFoundation.DefaultRunLoopMode);
        IOHidNative.IOHIDManagerOpen(this.hidManager, 0U);
        this.initialized = true;
    }

    /// <summary>
    /// Steps run in reverse of Initialize: close, clear both callbacks so no call arrives with this
    /// context, unschedule, then release the references.
    /// </summary>
    private void Shutdown()
    {
        if (!this.initialized)
        {
            return;
        }

        IOHidNative.IOHIDManagerClose(this.hidManager, 0U);
        IOHidNative.IOHIDManagerRegisterDeviceMatchingCallback(this.hidManager, IntPtr.Zero, IntPtr.Zero);
        IOHidNative.IOHIDManagerRegisterDeviceRemovalCallback(this.hidManager, IntPtr.Zero, IntPtr.Zero);
        IOHidNative.IOHIDManagerUnscheduleFromRunLoop(this.hidManager, this.runLoop, CoreFoundation.DefaultRunLoopMode);
        CoreFoundation.CFRelease(this.runLoop);
        CoreFoundation.CFRelease(this.hidManager);
        this.hidManager = IntPtr.Zero;
        this.initialized = false;
    }

    /// <summary>
    /// Must match the native callback signature and calling convention, or the marshalled function
    /// pointer would read its arguments wrongly.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void DeviceRemovedCallback(nint inContext, Int32 inResult, nint inSender, nint inIOHIDDeviceRef);

    /// <summary>
    /// Static, so the instance comes from the context id; if the id is no longer registered the
    /// event is ignored.
    /// </summary>
    [MonoPInvokeCallback(typeof(DeviceRemovedCallback))]
    private static void OnDeviceRemoved(IntPtr inContext, Int32 inResult, nint inSender, nint inIOHIDDeviceRef)
    {
        HidManager h;
        if (ObjectInstanceTracker.Default.TryGetInstance((uint)inContext.ToInt32(), out h))
        {
            h.joystickManager.OnJoystickDetached();
        }
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void DeviceMatchedCallback(nint inContext, Int32 inResult, nint inSender, nint inIOHIDDeviceRef);

    /// <summary>
    /// Same lookup as OnDeviceRemoved, but it reports an attach.
    /// </summary>
    [MonoPInvokeCallback(typeof(DeviceMatchedCallback))]
    private static void OnDeviceMatched(IntPtr inContext, Int32 inResult, nint inSender, nint inIOHIDDeviceRef)
    {
        HidManager h;
        if (ObjectInstanceTracker.Default.TryGetInstance((uint)inContext.ToInt32(), out h))
        {
            h.joystickManager.OnJoystickAttached();
        }
    }

    /// <summary>
    /// Returns a new dictionary that the caller must release, or IntPtr.Zero if creation fails. A
    /// usagePage of 0 leaves it empty, and a usage of 0 adds only the page, so (1, 0) matches by
    /// page alone.
    /// </summary>
    private nint CreateMatchingDictionary(uint usagePage, uint usage)
    {
        var inDictionary = CoreFoundation.CFDictionaryCreateMutable(CoreFoundation.NullPointer, 0, CoreFoundation.TypeDictionaryKeyCallBacks, CoreFoundation.TypeDictionaryValueCallBacks);
        // Pinning gives the two values fixed addresses for CFNumberCreate to read from.
        var usagePageHandle = GCHandle.Alloc(usagePage, GCHandleType.Pinned);
        var usageHandle = GCHandle.Alloc(usage, GCHandleType.Pinned);
        var usagePagePointer = usagePageHandle.AddrOfPinnedObject();
        var usagePointer = usageHandle.AddrOfPinnedObject();

        if (inDictionary == IntPtr.Zero)
        {
            Logger.LogError("CFDictionaryCreateMutable failed.");
        }
        else if (usagePage > 0U)
        {
            // IntType is used for both numbers; the pinned uint values supply the memory it
            // reads from.
            nint usagePageNumber = CoreFoundation.CFNumberCreate(CoreFoundation.NullPointer, CoreFoundation.CFNumberType.IntType, usagePagePointer);
            if (usagePageNumber != IntPtr.Zero)
            {
                // The dictionary retains the number, so this function's own reference is released
                // at once.
                CoreFoundation.CFDictionarySetValue(inDictionary, DeviceKeys.DeviceUsagePageKey, usagePageNumber);
                CoreFoundation.CFRelease(usagePageNumber);

                if (usage > 0U)
                {
                    nint usageNumber = CoreFoundation.CFNumberCreate(CoreFoundation.NullPointer, CoreFoundation.CFNumberType.IntType, usagePointer);
                    if (usageNumber != IntPtr.Zero)
                    {
                        CoreFoundation.CFDictionarySetValue(inDictionary, DeviceKeys.DeviceUsageKey, usageNumber);
                        CoreFoundation.CFRelease(usageNumber);
                    }

                    else
                    {
                        Logger.LogError("CFNumberCreate(usage) failed.");
                    }
                }
            }

            else
            {
                Logger.LogError("CFNumberCreate(usage page) failed.");
            }
        }

        // Both handles are freed on every path, including when the dictionary could not be
        // created.
        usagePageHandle.Free();
        usageHandle.Free();

        return inDictionary;
    }
}
