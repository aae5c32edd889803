/*
 * Wraps a native IOKit HID value queue for one device and passes its value-available callback into
 * managed code. The expected order is Create, AddElement or AddElements, SetValueCallback, then
 * ScheduleOnRunLoop, which registers the callback, attaches the queue to a run loop and starts it.
 * Native code receives this object's ObjectInstanceTracker ID rather than a pointer, and the
 * static callback maps that ID back to a live instance. Values are drained with TryReadValue, and
 * Dispose unschedules the queue, releases it and unregisters the ID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rewired.Utils.Attributes;
using Rewired.Utils.Classes;
using Rewired.Utils.Classes.Utility;

internal sealed class HidValueQueue : IDisposable {

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void ValueAvailableCallback(IntPtr context, int result, IntPtr sender);

    private IntPtr _hidQueueRef;
    private IntPtr _runLoopRef;
    private bool _isRunning = false;
    private Action<HidValueQueue> _valueAvailableCallback;
    private readonly uint _instanceId;

    /// <summary>
    /// Held in a field so the delegate stays reachable while native code holds its function
    /// pointer; a collected delegate would leave the queue calling freed code.
    /// </summary>
    private ValueAvailableCallback _queueCallback;

    #region Static

    /// <summary>
    /// Returns null for a zero device reference or when the constructor throws, so a caller needs
    /// only a null check.
    /// </summary>
    public static HidValueQueue Create(IntPtr hidDeviceRef, uint size) {
        if (hidDeviceRef == IntPtr.Zero) return null;
        try {
            return new HidValueQueue(hidDeviceRef, size);
        } catch {
            return null;
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(ValueAvailableCallback))]
    private static void Internal_ValueAvailableCallback(IntPtr context, int result, IntPtr sender) {
        HidValueQueue hidQueue;
        // The context is the tracker ID passed at scheduling: ID 7 goes out as IntPtr 7 and comes
        // back as 7. An ID already unregistered by Dispose finds no instance, and the event is
        // dropped.
        if(Rewired.Utils.Classes.Utility.ObjectInstanceTracker.Default.TryGetInstance<HidValueQueue>((uint)context.ToInt32(), out hidQueue)) {
            hidQueue._valueAvailableCallback(hidQueue);
        }
    }

    #endregion

    private HidValueQueue(IntPtr hidDeviceRef, uint size) {
        // Registered before any native call, so the Dispose in the catch block has an ID to
        // unregister before the exception is rethrown.
        _instanceId = ObjectInstanceTracker.Default.Register(this);
        try {
            if(hidDeviceRef == IntPtr.Zero) throw new System.ArgumentNullException("hidDeviceRef");
            _hidQueueRef = IOHidNative.IOHIDQueueCreate(CoreFoundation.NullPointer, hidDeviceRef, (int)size, 0);
            if(_hidQueueRef != IntPtr.Zero) {
                IOHidNative.SetNamedIntProperty(hidDeviceRef, _hidQueueRef);
            }
        } catch {
            Rewired.Logger.LogWarning("Error creating HID queue!");
            Dispose();
            throw;
        }
    }

    public bool IsStarted { get { return _isRunning; } }

    #region Item List Management

    public void AddElement(HidElement e) {
        if(e == null) return;
        if(e.ElementRef == IntPtr.Zero) return;
        try {
            IOHidNative.IOHIDQueueAddElement(_hidQueueRef, e.ElementRef);
        } catch { }
    }

    public void AddElements(List<HidElement> elements) {
        AddElements(elements, false);
    }

    public void AddElements(List<HidElement> elements, bool recursive) {
        if(elements == null) return;
        for(int i = 0; i < elements.Count; i++) {
            var element = elements[i];
            AddElement(element);
            // Depth-first: each element is queued before its children, and a null Children list
            // ends that branch at the null check above.
            if(recursive) AddElements(element.Children, true);
        }
    }

    #endregion

    #region Callback

    public void SetValueCallback(Action<HidValueQueue> callback) {
        _valueAvailableCallback = callback;
    }

    public void ScheduleOnCurrentRunLoop() {
        try {
            ScheduleOnRunLoop(CoreFoundation.CFRunLoopGetCurrent());
        } catch {
            // Failsafe in case something goes wrong
        }
    }

    public void ScheduleOnRunLoop(IntPtr cfRunLoop) {
        if(_isRunning) return;
        try {
            // The run loop stays retained while the queue is scheduled; UnscheduleFromRunLoop or
            // the catch below releases it.
            _runLoopRef = CoreFoundation.CFRetain(cfRunLoop);
        } catch { return; }
        if(_queueCallback == null) {
            _queueCallback = new ValueAvailableCallback(Internal_ValueAvailableCallback);
        }
        try {
            IOHidNative.IOHIDQueueRegisterValueAvailableCallback(_hidQueueRef, Marshal.GetFunctionPointerForDelegate(_queueCallback), new IntPtr((int)_instanceId));
            IOHidNative.IOHIDQueueScheduleWithRunLoop(_hidQueueRef, _runLoopRef, CoreFoundation.DefaultRunLoopMode);
            IOHidNative.IOHIDQueueStart(_hidQueueRef);
        } catch {
            if(_runLoopRef != IntPtr.Zero) CoreFoundation.CFRelease(_runLoopRef);
            return;
        }
        _isRunning = true;
    }

    public void UnscheduleFromRunLoop() {
        if(!_isRunning) return;
        try {
            IOHidNative.IOHIDQueueUnscheduleFromRunLoop(_hidQueueRef, _runLoopRef, CoreFoundation.DefaultRunLoopMode);
            IOHidNative.IOHIDQueueStop(_hidQueueRef);
            CoreFoundation.CFRelease(_runLoopRef);
        } catch { }
        // Reset even when a native call threw, so the queue can be scheduled again.
        _runLoopRef = IntPtr.Zero;
        _isRunning = false;
    }

    #endregion

    public bool TryReadValue(ref HidValueHandle value) {
        IntPtr valueRef;
        try {
            // A zero timeout makes the read non-blocking, so an empty queue returns a zero
            // reference and false. Under CoreFoundation's Copy rule the returned value belongs to
            // the caller, and it is handed to the handle.
            valueRef = IOHidNative.IOHIDQueueCopyNextValueWithTimeout(_hidQueueRef, 0d);
        } catch {
            return false;
        }
        if(valueRef == IntPtr.Zero) return false;
        value.Assign(valueRef);
        return true;
    }

    #region Cleanup

    ~HidValueQueue() {
        Dispose(false);
    }

    private bool _isDisposed = false;

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing) {
        // Native resources are released only through Dispose(), and the flag makes any later call
        // a no-op.
        if(_isDisposed) return;
        if(disposing) {
            UnscheduleFromRunLoop();
            if(_hidQueueRef != IntPtr.Zero) {
                CoreFoundation.CFRelease(_hidQueueRef);
                _hidQueueRef = IntPtr.Zero;
            }
            ObjectInstanceTracker.Default.Unregister(_instanceId);
        }
        _isDisposed = true;
    }

    #endregion

}
