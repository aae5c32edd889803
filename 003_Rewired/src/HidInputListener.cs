/*
 * Listens for HID input reports from a native device and forwards each one to the subscribers of
 * InputReportReceived. The constructor registers the instance with ObjectInstanceTracker, and the
 * id it gets back is handed to native code as the callback context. StartListening allocates the
 * report buffer, registers the static OnInputReport callback and schedules the device on the
 * calling thread's run loop. The run loop then calls OnInputReport, which looks the listener up by
 * that id and invokes its handlers. Close undoes these steps in reverse, and Dispose also removes
 * the tracker entry.
 */
using System;
using Rewired;
using Rewired.Utils.Attributes;
using Rewired.Utils.Classes.Data;
using Rewired.Utils.Classes.Utility;

internal sealed class HidInputListener : IDisposable {

    public delegate void InputReportHandler(uint reportId, IntPtr report, int reportLength, float timestamp);

    private readonly IntPtr _deviceRef;
    private readonly int _bufferSize;
    private readonly uint _id;

    private IntPtr _runLoopRef;
    private NativeBuffer _buffer;
    private IOHidNative.InputReportCallback _callback;
    private bool _isRunning;
    private InputReportHandler _reportInput;
    private bool _disposed;

    /// <summary>
    /// Both accessors use a compare-and-swap loop: if another thread changed _reportInput between
    /// the read and the exchange, the loop retries with the new value, so concurrent subscriptions
    /// are not lost.
    /// </summary>
    public event InputReportHandler InputReportReceived {
        add {
            InputReportHandler oldEvent, attemptedEvent;
            InputReportHandler newEvent = _reportInput;
            do {
                oldEvent = newEvent;
                attemptedEvent = (InputReportHandler)Delegate.Combine(oldEvent, value);
                newEvent = System.Threading.Interlocked.CompareExchange(ref _reportInput, attemptedEvent, oldEvent);
            } while(newEvent != oldEvent);
        }
        remove {
            InputReportHandler oldEvent, attemptedEvent;
            InputReportHandler newEvent = _reportInput;
            do {
                oldEvent = newEvent;
                attemptedEvent = (InputReportHandler)Delegate.Remove(oldEvent, value);
                newEvent = System.Threading.Interlocked.CompareExchange(ref _reportInput, attemptedEvent, oldEvent);
            } while(newEvent != oldEvent);
        }
    }

    /// <summary>
    /// The id from the tracker links native callbacks back to this instance, so it must stay
    /// registered for as long as reports may arrive.
    /// </summary>
    public HidInputListener(IntPtr deviceRef, int maxInputReportSize) {
        _deviceRef = deviceRef;
        _bufferSize = maxInputReportSize;
        _id = ObjectInstanceTracker.Default.Register(this);
    }

    // Finalizer
    ~HidInputListener() {
        Dispose(false);
    }

    // IDisposable implementation

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only an explicit Dispose closes the listener and unregisters it from the tracker. The
    /// finalizer path only sets the flag.
    /// </summary>
    private void Dispose(bool disposing) {
        if(_disposed) return;

        if(disposing) {
            Close();
            ObjectInstanceTracker.Default.Unregister(_id);
        }

        _disposed = true;
    }

    public void Update() {
    }

    public void StartListening() {
        if(_deviceRef == IntPtr.Zero) return; // device ref is null
        if(_isRunning) return; // already running
        try {

            // Allocate buffer if needed
            if(_buffer == null) _buffer = new NativeBuffer(_bufferSize);

            // Setup callback if needed
            if(_callback == null) _callback = new IOHidNative.InputReportCallback(OnInputReport);

            // Register callback for input reports
            if(!RegisterInputReportCallback()) return;

            // Schedule with the run loop
            if(!ScheduleWithRunLoop()) return;

            // The listener is marked running only after registration and scheduling both succeed.
            // An early return leaves the buffer and delegate allocated, and a later call reuses
            // them because of the null checks.
            _isRunning = true;
        } catch(Exception) {
            // failed
        }
    }

    public void Close() {
        if(_deviceRef == IntPtr.Zero) return; // device ref is null
        if(!_isRunning) return; // not running

        try {

            // Unscheduling comes first, so the run loop stops delivering reports before the
            // callback is cleared and the buffer it fills is freed.
            UnscheduleFromRunLoop();
            UnregisterInputReportCallback();

            // Dispose of memory

            if(_buffer != null) {
                _buffer.Dispose();
                _buffer = null;
            }

            if(_callback != null) {
                _callback = null;
            }

        } catch(Exception) {
            // failed
        }
        // This is reset even if teardown threw, so StartListening can try again.
        _isRunning = false;

    }

    private bool RegisterInputReportCallback() {
        try {

            // The tracker id travels through an int. For example, id 0x80000000 becomes
            // -2147483648 here, and OnInputReport's (uint) cast restores 0x80000000.
            IOHidNative.IOHIDDeviceRegisterInputReportCallback(_deviceRef, (IntPtr)_buffer, _buffer.Length, _callback, new IntPtr((int)_id));

            return true;
        } catch {
            return false;
        }
    }

    private bool UnregisterInputReportCallback() {
        try {

            // Registering a null callback with no buffer clears the earlier registration on the
            // device.
            IOHidNative.IOHIDDeviceRegisterInputReportCallback(_deviceRef, IntPtr.Zero, 0, null, IntPtr.Zero);

            return true;
        } catch {
            return false;
        }
    }

    /// <summary>
    /// Schedules the device with the current runloop.
    /// </summary>
    /// <returns>true if success</returns>
    private bool ScheduleWithRunLoop() {
        if(_deviceRef == IntPtr.Zero) return false;
        IntPtr runLoop;
        try {
            runLoop = CoreFoundation.CFRunLoopGetCurrent();
        } catch {
            return false;
        }
        try {
            // The run loop reference is retained here and released in UnscheduleFromRunLoop, so it
            // stays valid while the device is scheduled on it.
            _runLoopRef = CoreFoundation.CFRetain(runLoop); // get runloop ref
        } catch {
            return false;
        }

        try {
            IOHidNative.IOHIDDeviceScheduleWithRunLoop(_deviceRef, _runLoopRef, CoreFoundation.DefaultRunLoopMode);

        } catch {
            // Scheduling failed, so the retain taken above is balanced here.
            if(_runLoopRef != IntPtr.Zero) CoreFoundation.CFRelease(_runLoopRef);
            return false;
        }
        return true;
    }

    private bool UnscheduleFromRunLoop() {
        if(_deviceRef == IntPtr.Zero) return false;
        if(_runLoopRef == IntPtr.Zero) return false;
        try {
            IOHidNative.IOHIDDeviceUnscheduleFromRunLoop(_deviceRef, _runLoopRef, CoreFoundation.DefaultRunLoopMode);
        } catch {
            return false;
        }
        try {
            CoreFoundation.CFRelease(_runLoopRef);
        } catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Called by the runloop when an input report is received.
    /// </summary>
    [MonoPInvokeCallback(typeof(IOHidNative.InputReportCallback))]
    static private void OnInputReport(IntPtr context, int result, IntPtr device, DeviceKeys.IOHIDReportType reportType, uint reportId, IntPtr report, CFIndex reportLength) {
        // A nonzero result, an empty length or a null pointer means there is no usable report to
        // forward.
        if(result != 0) return;
        if((int)reportLength <= 0) return;
        if(report == IntPtr.Zero) return;
        // Only input reports are forwarded; every other type is dropped.
        if(reportType != DeviceKeys.IOHIDReportType.Input) return;

        HidInputListener monitor;
        if(!ObjectInstanceTracker.Default.TryGetInstance((uint)context.ToInt32(), out monitor)) return;

        // Reading the delegate into a local once means a concurrent unsubscribe cannot turn it
        // null between the check and the call.
        InputReportHandler call = monitor._reportInput;
        if(call == null) return;

        call(reportId, report, (int)reportLength, ReInput.realTime);
    }

}
