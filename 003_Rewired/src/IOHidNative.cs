/*
 * Declares P/Invoke bindings into the IOKit framework for HID devices, elements, managers, queues
 * and values, plus a few managed helpers built on them. The helpers move integers between .NET and
 * a device's property table by boxing them in CFNumber objects through CoreFoundation, and they
 * check the Core Foundation type ID before each read. SetNamedIntProperty and GetDeviceIntProperty
 * use that path to store a queue pointer on a device under DeviceQueueKey and read it back. Both
 * choose 64-bit or 32-bit storage from HidManager.Is64BitProcess, and CreateElementCookie makes
 * the same bitness choice between two bindings of one native function. The delegate types at the
 * end give the shapes of the callbacks that the native registration functions invoke.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Rewired;

internal static class IOHidNative {
    #region IOKit Constants

    /// <summary>
    /// Absolute framework path used as the library name by every binding except
    /// IOHIDValueGetLength, which spells out the same path itself.
    /// </summary>
    private const string IOKitLibrary = "/System/Library/Frameworks/IOKit.framework/IOKit";

    /// <summary>
    /// Cast to uint for the options argument of open, close and create calls. SeizeDevice asks for
    /// exclusive access to the device, and None asks for shared access.
    /// </summary>
    public enum OptionsType : uint { // IOOptionBits
        None = 0, // kIOHIDOptionsTypeNone = 0x00
        SeizeDevice = 1 // kIOHIDOptionsTypeSeizeDevice = 0x01
    }

    /// <summary>
    /// Backed by uint like OptionsType, so a value can be cast straight to a native uint argument.
    /// </summary>
    public enum ToggleOption : uint {
        Off = 0,
        On = 1
    }

    /// <summary>
    /// Passed as IOOptionBits when no option is wanted, and equal to OptionsType.None.
    /// </summary>
    public const uint DefaultOptions = 0;
    /// <summary>
    /// Bit flag in IOOptionBits form. Enabled is the lowest bit, so it can be combined with other
    /// flags by bitwise OR.
    /// </summary>
    public enum ReportFlag : uint { // IOOptionBits
        Enabled = 0x00000001
    }  

    /// <summary>
    /// Backed by int so that IOHIDElementGetCollectionType can return it directly. The numbers run
    /// in order from Physical at 0 to UsageModifier at 6.
    /// </summary>
    internal enum HidCollectionType : int { // IOHIDElementCollectionType
        Physical = 0,
        Application = 1,
        Logical = 2,
        Report = 3,
        NamedArray = 4,
        UsageSwitch = 5,
        UsageModifier = 6,
    }

    /// <summary>
    /// Key text for the stored queue pointer. SetNamedIntProperty and GetDeviceIntProperty each
    /// wrap this constant in a CfStringRef, so a stored pointer is found again only while both use
    /// it.
    /// </summary>
    public const string DeviceQueueKey = "DeviceQueueRef";    
    #endregion

    #region IOKit P/Invokes

    #region IOHIDDevice
        
    //
    // IOHIDDevice APIs
    //
    
    // IOHIDDeviceRef
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern CFIndex IOHIDDeviceGetTypeID();

    /// <summary>
    /// Builds a device object from an IOKit service handle passed as a 32-bit uint. The result
    /// follows the Create rule, so the caller checks it for zero and releases it later.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDDeviceCreate(IntPtr allocator, uint service);

    /// <summary>
    /// Returns an IOReturn code, where 0 means success. Pass OptionsType values cast to uint as the
    /// options.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceOpen(IntPtr device, uint options);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceClose(IntPtr device, uint options);

    /// <summary>
    /// Follows the Get rule: the device owns the returned object, and the result is zero when the
    /// key is absent. The shown readers therefore never release it.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDDeviceGetProperty(IntPtr device, IntPtr key);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool IOHIDDeviceSetProperty(IntPtr device, IntPtr key, IntPtr property);

    /// <summary>
    /// matching is a dictionary that filters elements, or zero. The returned array follows the Copy
    /// rule, so the caller releases it.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDDeviceCopyMatchingElements(IntPtr device, IntPtr matching, uint options);

    /// <summary>
    /// Callbacks registered on the device are delivered only while it is scheduled on a run loop
    /// and that loop runs.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceScheduleWithRunLoop(IntPtr device, IntPtr runLoop, IntPtr runLoopMode);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceUnscheduleFromRunLoop(IntPtr device, IntPtr runLoop, IntPtr runLoopMode);

    /// <summary>
    /// The delegate is marshalled to a native function pointer that IOKit keeps after this call
    /// returns. The caller must keep a reference to the delegate for as long as the registration
    /// lasts, or the garbage collector may free it.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceRegisterRemovalCallback(IntPtr device, DeviceRemovalCallback callback, IntPtr context);
    
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceRegisterInputValueCallback(IntPtr device, InputValueCallback callback, IntPtr context);

    /// <summary>
    /// report is a caller-owned buffer of reportLength bytes that IOKit fills with each incoming
    /// report. It must stay allocated and unmoved while the callback is registered, and the
    /// callback delegate must be kept alive the same way.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceRegisterInputReportCallback(IntPtr device, IntPtr report, CFIndex reportLength, InputReportCallback callback, IntPtr context);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceSetInputValueMatching(IntPtr device, IntPtr matching);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDDeviceSetInputValueMatchingMultiple(IntPtr device, IntPtr multiple);

    /// <summary>
    /// Sends one IOHIDValue to an element and returns an IOReturn code.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceSetValue(IntPtr device, IntPtr element, IntPtr value);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceSetValueMultiple(IntPtr device, IntPtr multiple);

    /// <summary>
    /// timeout is a CFTimeInterval in seconds. The callback reports completion and must outlive the
    /// pending call.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceSetValueWithCallback(IntPtr device, IntPtr element, IntPtr value, double timeout, InputValueCallback callback, IntPtr context);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceSetValueMultipleWithCallback(IntPtr device, IntPtr multiple, double timeout, ValueMultipleCallback callback, IntPtr context);

    /// <summary>
    /// pValue follows the Get rule, so the caller does not release it.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceGetValue(IntPtr device, IntPtr element, out IntPtr pValue);

    /// <summary>
    /// pMultiple receives a dictionary under the Copy rule, so the caller releases it.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceCopyValueMultiple(IntPtr device, IntPtr elements, out IntPtr pMultiple);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceGetValueWithCallback(IntPtr device, IntPtr element, out IntPtr pValue, double timeout, InputValueCallback callback, IntPtr context);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceCopyValueMultipleWithCallback(IntPtr device, IntPtr elements, out IntPtr pMultiple, double timeout, ValueMultipleCallback callback, IntPtr context);

    /// <summary>
    /// report points to reportLength bytes that IOKit reads for the given report type and reportID.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceSetReport(IntPtr device, DeviceKeys.IOHIDReportType reportType, CFIndex reportID, IntPtr report, CFIndex reportLength);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceSetReportWithCallback(IntPtr device, DeviceKeys.IOHIDReportType reportType, CFIndex reportID, IntPtr report, CFIndex reportLength, double timeout, InputReportCallback callback, IntPtr context);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceGetReport(IntPtr device, DeviceKeys.IOHIDReportType reportType, CFIndex reportID, IntPtr report, out CFIndex pReportLength);

    [CustomObfuscation(rename = false)]
    [DllImport(IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IOHIDDeviceGetReportWithCallback(IntPtr device, DeviceKeys.IOHIDReportType reportType, CFIndex reportID, IntPtr report, out CFIndex pReportLength, double timeout, InputReportCallback callback, IntPtr context);

    #endregion

    #region IOHIDElement

    //
    // IOHIDElement APIs
    //
    // IOHIDElementRef
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern CFIndex IOHIDElementGetTypeID();
    
    /// <summary>
    /// Follows the Create rule; the caller releases the element that is returned.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern IntPtr IOHIDElementCreateWithDictionary (IntPtr allocator, IntPtr dictionary);
    
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern IntPtr IOHIDElementGetDevice (IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern IntPtr IOHIDElementGetParent (IntPtr element);

    /// <summary>
    /// Returns an array of child elements under the Get rule, or zero when there are none.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDElementGetChildren (IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]     
    public static extern void IOHIDElementAttach (IntPtr element, IntPtr toAttach);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern void IOHIDElementDetach (IntPtr element, IntPtr toDetach);

    /// <summary>
    /// Copy rule: the caller releases the returned array.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern IntPtr IOHIDElementCopyAttached (IntPtr element);
    
    // The same native entry point is bound with two return types; CreateElementCookie
    // picks one of them by the bitness of the process.
    [DllImport (IOKitLibrary, EntryPoint = "IOHIDElementGetCookie", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr IOHIDElementGetCookiePointer (IntPtr element);
    
    [DllImport (IOKitLibrary, EntryPoint = "IOHIDElementGetCookie", CallingConvention = CallingConvention.Cdecl)]    
    private static extern uint IOHIDElementGetCookieUInt32(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern DeviceKeys.IOHIDElementType IOHIDElementGetType(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern HidCollectionType IOHIDElementGetCollectionType(IntPtr element);

    /// <summary>
    /// Usage page and usage together identify what an element measures or controls.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern uint IOHIDElementGetUsagePage(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern uint IOHIDElementGetUsage(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool IOHIDElementIsVirtual(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool IOHIDElementIsRelative(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool IOHIDElementIsWrapping(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool IOHIDElementIsArray(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool IOHIDElementIsNonLinear(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool IOHIDElementHasPreferredState(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool IOHIDElementHasNullState(IntPtr element);

    /// <summary>
    /// Returns a CFString under the Get rule, or zero when the element has no name.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern IntPtr IOHIDElementGetName(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern uint IOHIDElementGetReportID(IntPtr element);

    /// <summary>
    /// Report size is the number of bits in each field, and report count is the number of fields.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern uint IOHIDElementGetReportSize(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern uint IOHIDElementGetReportCount(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern uint IOHIDElementGetUnit(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern uint IOHIDElementGetUnitExponent(IntPtr element);

    /// <summary>
    /// The logical range is returned as CFIndex and bounds the integers that
    /// IOHIDValueGetIntegerValue reports for the element.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern CFIndex IOHIDElementGetLogicalMin(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern CFIndex IOHIDElementGetLogicalMax(IntPtr element);
    
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern CFIndex IOHIDElementGetPhysicalMin(IntPtr element);
    
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern CFIndex IOHIDElementGetPhysicalMax(IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern IntPtr IOHIDElementGetProperty(IntPtr element, IntPtr key);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)] 
    public static extern bool IOHIDElementSetProperty(IntPtr element, IntPtr key, IntPtr property);

    #endregion

    #region IOHIDManager

    //
    // IOHIDManager APIs
    //
    // IOHIDManagerRef        
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern CFIndex IOHIDManagerGetTypeID();

    /// <summary>
    /// Follows the Create rule. DefaultOptions is the usual options argument.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDManagerCreate(IntPtr allocator, uint options);

    /// <summary>
    /// A zero matching dictionary makes the manager match every HID device.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDManagerSetDeviceMatching(IntPtr manager, IntPtr matching);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDManagerSetDeviceMatchingMultiple(IntPtr manager, IntPtr multiple);

    /// <summary>
    /// Takes a raw function pointer, not a delegate, in the shape of DeviceMatchingCallback. The
    /// caller converts the delegate and must keep it alive while registered.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDManagerRegisterDeviceMatchingCallback(IntPtr manager, IntPtr callback, IntPtr context);    

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern void IOHIDManagerRegisterDeviceRemovalCallback(IntPtr maanger, IntPtr callback, IntPtr context);

    /// <summary>
    /// Matching and removal callbacks arrive only while the manager is scheduled and the run loop
    /// runs.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDManagerScheduleWithRunLoop(IntPtr manager, IntPtr runLoop, IntPtr runLoopMode);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDManagerUnscheduleFromRunLoop(IntPtr manager, IntPtr runLoop, IntPtr runLoopMode);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern int IOHIDManagerOpen(IntPtr manager, uint options);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern int IOHIDManagerClose(IntPtr manager, uint options);
    
    /// <summary>
    /// Returns a CFSet under the Copy rule, which the caller releases. The result is zero when
    /// there are no devices.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern IntPtr IOHIDManagerCopyDevices(IntPtr manager);

    #endregion

    #region IOHIDQueue

    //
    // IOHIDQueue APIs
    //
    // IOHIDQueueRef
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern CFIndex IOHIDQueueGetTypeID ();

    /// <summary>
    /// depth is the number of values the queue can hold before new ones are dropped.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr IOHIDQueueCreate (IntPtr allocator, IntPtr device, CFIndex depth, uint options);

    /// <summary>
    /// Like the manager registrations, this takes a raw function pointer whose delegate the caller
    /// must keep alive.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDQueueRegisterValueAvailableCallback (IntPtr queue, IntPtr callback, IntPtr context);       

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDQueueStart (IntPtr queue);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDQueueStop (IntPtr queue);
        
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDQueueScheduleWithRunLoop (IntPtr queue, IntPtr runLoop, IntPtr runLoopMode);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDQueueUnscheduleFromRunLoop (IntPtr queue, IntPtr runLoop, IntPtr runLoopMode);

    /// <summary>
    /// Copy rule: each value returned must be released. The result is zero when the queue is empty.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern IntPtr IOHIDQueueCopyNextValue (IntPtr queue);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern IntPtr IOHIDQueueCopyNextValueWithTimeout (IntPtr queue, double timeout);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDQueueAddElement (IntPtr queue, IntPtr element);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern void IOHIDQueueRemoveElement (IntPtr queue, IntPtr element);

    #endregion

    #region IOHIDValue

    //
    // IOHIDValue APIs
    //
    // IOHIDValueRef    
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern CFIndex IOHIDValueGetIntegerValue (IntPtr value);

    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern IntPtr IOHIDValueGetElement (IntPtr value);

    /// <summary>
    /// Byte count of the value's raw data, which is the number of bytes readable from
    /// IOHIDValueGetBytePtr.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport ("/System/Library/Frameworks/IOKit.framework/IOKit", CallingConvention = CallingConvention.Cdecl)]    
    public static extern CFIndex IOHIDValueGetLength(IntPtr value);
  
    /// <summary>
    /// The pointer is valid only while the value object is alive, so copy the bytes out before
    /// releasing the value.
    /// </summary>
    [CustomObfuscation(rename = false)]
    [DllImport (IOKitLibrary, CallingConvention = CallingConvention.Cdecl)]    
    public static extern IntPtr IOHIDValueGetBytePtr(IntPtr value);
    #endregion

    #endregion

    #region IOKit APIs

    #region IOHIDDevice

    #region Properties


    #region HID Device Values Properties
    /// <summary>
    /// Reads a numeric device property as a 32-bit integer and returns true only when it is found
    /// and converted. If the device is zero or not an IOHIDDevice, or the property is missing or
    /// not a CFNumber, it returns false with value 0.
    /// </summary>
    public static bool TryReadUInt32Property(IntPtr device, IntPtr key, out uint value) {
        IntPtr cfValue;
        bool retVal = false;

        value = 0;

        // Type IDs are compared after casting both to int. This guards against passing some other
        // Core Foundation object to IOHIDDeviceGetProperty.
        if (device != IntPtr.Zero && (int)IOHIDDeviceGetTypeID() == (int)CoreFoundation.CFGetTypeID(device)) {
            cfValue = IOHIDDeviceGetProperty(device, key);

            // The property is checked as a CFNumber before CFNumberGetValue touches it. Any other
            // object type makes the method return false.
            if (cfValue != IntPtr.Zero && (int)CoreFoundation.CFNumberGetTypeID() == (int)CoreFoundation.CFGetTypeID(cfValue)) {
                // Four bytes match the SignedInt32 conversion target.
                IntPtr scratch = Marshal.AllocHGlobal(4);

                retVal = CoreFoundation.CFNumberGetValue(cfValue, CoreFoundation.CFNumberType.SignedInt32, scratch);
                // The buffer is read even when CFNumberGetValue returns false, and the signed
                // result is reinterpreted as unsigned. For example, a stored -1 yields 4294967295.
                value = (uint)Marshal.ReadInt32(scratch);

                // The unmanaged buffer is freed on this path only, which is also the only path
                // that allocates it.
                Marshal.FreeHGlobal(scratch);
            }
        }

        return retVal;
    }

    /// <summary>
    /// 64-bit twin of TryReadUInt32Property with the same checks. It returns false with value 0 on
    /// zero or mistyped input.
    /// </summary>
    public static bool TryReadInt64Property(IntPtr device, IntPtr key, out long value) {
        IntPtr cfValue;
        bool retVal;

        value = 0;
        retVal = false;

        if (device != IntPtr.Zero && ((int)IOHIDDeviceGetTypeID() == (int)CoreFoundation.CFGetTypeID(device))) {
            cfValue = IOHIDDeviceGetProperty(device, key);

            if ( (cfValue != IntPtr.Zero) && ((int)CoreFoundation.CFNumberGetTypeID() == (int)CoreFoundation.CFGetTypeID(cfValue))) {
                // Eight bytes match the SignedInt64 conversion target.
                IntPtr scratch = Marshal.AllocHGlobal(8);

                retVal = CoreFoundation.CFNumberGetValue(cfValue, CoreFoundation.CFNumberType.SignedInt64, scratch);
                value = Marshal.ReadInt64(scratch);
                Marshal.FreeHGlobal(scratch);
            }
        }

        return retVal;
    }

    /// <summary>
    /// Boxes a uint in a CFNumber and stores it on the device under key. Failure of either the
    /// create or the set is not reported.
    /// </summary>
    public static void SetUInt32Property(IntPtr device, IntPtr key, uint value) {
        IntPtr scratch = Marshal.AllocHGlobal(4);
        // BitConverter writes in host byte order, which is the order CFNumberCreate reads. For
        // example, 3000000000 is stored as SignedInt32 -1294967296, and TryReadUInt32Property
        // turns it back into 3000000000.
        Marshal.Copy(BitConverter.GetBytes(value), 0, scratch, 4);

        IntPtr cfValue = CoreFoundation.CFNumberCreate(CoreFoundation.NullPointer, CoreFoundation.CFNumberType.SignedInt32, scratch);
        // CFNumberCreate copies the bytes into the new number, so the scratch buffer can be freed
        // at once.
        Marshal.FreeHGlobal(scratch);

        if (cfValue != IntPtr.Zero) {
            IOHIDDeviceSetProperty(device, key, cfValue);
            // Releases this method's Create-rule reference once the property has been set.
            CoreFoundation.CFRelease(cfValue);
        }
    }

    /// <summary>
    /// 64-bit twin of SetUInt32Property; the value goes in as a SignedInt64 CFNumber.
    /// </summary>
    public static void SetInt64Property(IntPtr device, IntPtr key, long value) {
        IntPtr scratch = Marshal.AllocHGlobal(8);
        Marshal.Copy(BitConverter.GetBytes(value), 0, scratch, 8);

        IntPtr cfValue = CoreFoundation.CFNumberCreate(CoreFoundation.NullPointer, CoreFoundation.CFNumberType.SignedInt64, scratch);
        Marshal.FreeHGlobal(scratch);

        if (cfValue != IntPtr.Zero) {
            IOHIDDeviceSetProperty(device, key, cfValue);
            CoreFoundation.CFRelease(cfValue);
        }
    }

    /// <summary>
    /// Stores the queue pointer as a number under DeviceQueueKey. GetDeviceIntProperty reads it
    /// back, using the same bitness branch, so the two must agree.
    /// </summary>
    public static void SetNamedIntProperty(IntPtr device, IntPtr queue) {
        using (var deviceQueueKey = new CfStringRef(DeviceQueueKey)) { // kIOHIDDeviceQueueRefKey
            if (HidManager.Is64BitProcess) {
                SetInt64Property(device, deviceQueueKey.Handle, (long)queue);
            } else {
                // On a 32-bit process the pointer passes through int to uint, which keeps its bits
                // unchanged. For example, 0x00401000 is stored as 4198400.
                SetUInt32Property(device, deviceQueueKey.Handle, (uint)(int)queue);
            }
        }
    }

    #endregion

    #endregion

    #region Actions

    //
    // IOHIDDevice APIs
    //
    // IOHIDDeviceRef

    public static ElementCookie CreateElementCookie(IntPtr element) {
        // A 64-bit process reads the cookie as a uint. A 32-bit process reads it as an IntPtr,
        // which is also 32 bits wide there. ElementCookie is then built from whichever type was
        // read.
        if (HidManager.Is64BitProcess) {
            return new ElementCookie(IOHIDElementGetCookieUInt32(element));
        } else {
            return new ElementCookie(IOHIDElementGetCookiePointer(element));
        }
    }

    /// <summary>
    /// Returns the queue pointer that SetNamedIntProperty stored. The result is IntPtr.Zero when no
    /// pointer was stored or the read fails.
    /// </summary>
    public static IntPtr GetDeviceIntProperty(IntPtr device) {
        using (var deviceQueueKey = new CfStringRef(DeviceQueueKey)) { // kIOHIDDeviceQueueRefKey
            if (HidManager.Is64BitProcess) {
                long retVal;
                // The bool result is ignored, because a failed read leaves retVal at 0 and so
                // gives IntPtr.Zero.
                TryReadInt64Property(device, deviceQueueKey.Handle, out retVal);
                return new IntPtr(retVal);
            } else {
                uint retVal;
                TryReadUInt32Property(device, deviceQueueKey.Handle, out retVal);
                return (IntPtr)retVal;
            }
        }
    }

    #endregion
    #endregion

    #endregion

    #region IOKit Helper Delegates
    /// <summary>
    /// Each delegate is marked Cdecl to match the C calling convention that IOKit uses when
    /// invoking it. result carries the IOReturn code of the event.
    /// </summary>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void DeviceRemovalCallback(IntPtr context, int result, IntPtr sender);

    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void InputValueCallback(IntPtr context, int result, IntPtr sender, IntPtr value);

    /// <summary>
    /// report and reportLength describe the buffer passed to
    /// IOHIDDeviceRegisterInputReportCallback, now holding the report that arrived.
    /// </summary>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void InputReportCallback(IntPtr context, int result, IntPtr sender, DeviceKeys.IOHIDReportType type, UInt32 reportID, IntPtr report, CFIndex reportLength);

    /// <summary>
    /// device is the newly matched device. This shape is passed as a raw pointer to
    /// IOHIDManagerRegisterDeviceMatchingCallback.
    /// </summary>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void DeviceMatchingCallback(IntPtr context, int result, IntPtr sender, IntPtr device);

    /// <summary>
    /// multiple is the dictionary of element values completed by the asynchronous multiple-value
    /// calls.
    /// </summary>
    [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void ValueMultipleCallback(IntPtr context, int result, IntPtr sender, IntPtr multiple);
    #endregion
}
