using System;
using System.Runtime.InteropServices;

/// <summary>
/// Pass-through bindings to libudev. Each public method forwards its arguments to one native entry
/// point and returns the result unchanged, without null checks or error translation. Every IntPtr
/// handle is a raw libudev object pointer, and the caller owns its lifetime.
/// </summary>
internal static class LibudevSo1
{
    /// <summary>
    /// Not used by the DllImport attributes below, which repeat the literal because attribute
    /// arguments must be compile-time constants. Renaming the library means editing every
    /// attribute, not just this constant.
    /// </summary>
    public const string LibraryName = "libudev.so.1";

    [DllImport("libudev.so.1", EntryPoint = "udev_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainContext(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseContext(IntPtr p0);

    /// <summary>
    /// Returns IntPtr.Zero if the context cannot be created. Every enumerator, device, monitor and
    /// queue is created from this context handle.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_new", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreateContext();

    [DllImport("libudev.so.1", EntryPoint = "udev_get_log_priority", CharSet = CharSet.Unicode)]
    private static extern int NativeContextLogPriority(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_set_log_priority", CharSet = CharSet.Unicode)]
    private static extern void NativeSetContextLogPriority(IntPtr p0, int p1);

    /// <summary>
    /// String getters are declared as void* rather than string so the marshaller does not try to
    /// free or copy the native buffer. The buffer belongs to the libudev object it came from.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_get_sys_path", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeReadSysPath(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_get_dev_path", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeReadDevPath(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_get_run_path", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeReadRunPath(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_get_userdata", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeReadUserData(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_set_userdata", CharSet = CharSet.Unicode)]
    private static extern void NativeWriteUserData(IntPtr p0, IntPtr p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainEnumerator(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseEnumerator(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeEnumeratorContext(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_new", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreateEnumerator(IntPtr p0);

    /// <summary>
    /// The string parameters are marshalled as LPStr, which overrides CharSet.Unicode for them.
    /// They reach libudev as narrow, null-terminated strings.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_subsystem", CharSet = CharSet.Unicode)]
    private static extern int NativeAddSubsystemMatch(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_nomatch_subsystem", CharSet = CharSet.Unicode)]
    private static extern int NativeAddSubsystemExclusion(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_sysattr", CharSet = CharSet.Unicode)]
    private static extern int NativeAddAttributeMatch(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1, [MarshalAs(UnmanagedType.LPStr)] string p2);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_nomatch_sysattr", CharSet = CharSet.Unicode)]
    private static extern int NativeAddAttributeExclusion(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1, [MarshalAs(UnmanagedType.LPStr)] string p2);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_property", CharSet = CharSet.Unicode)]
    private static extern int NativeAddPropertyMatch(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1, [MarshalAs(UnmanagedType.LPStr)] string p2);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_tag", CharSet = CharSet.Unicode)]
    private static extern int NativeAddTagMatch(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_parent", CharSet = CharSet.Unicode)]
    private static extern int NativeAddParentMatch(IntPtr p0, IntPtr p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_is_initialized", CharSet = CharSet.Unicode)]
    private static extern int NativeIsInitializedMatch(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_sysname", CharSet = CharSet.Unicode)]
    private static extern int NativeAddSysnameMatch(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_syspath", CharSet = CharSet.Unicode)]
    private static extern int NativeAddSyspathMatch(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    /// <summary>
    /// Fills the enumerator's list according to the filters added so far. The list is then read
    /// from NativeEnumerateListEntry.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_scan_devices", CharSet = CharSet.Unicode)]
    private static extern int NativeScanDevices(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_scan_subsystems", CharSet = CharSet.Unicode)]
    private static extern int NativeScanSubsystems(IntPtr p0);

    /// <summary>
    /// Returns the first entry, or IntPtr.Zero when the scan found nothing. Walk the list with
    /// NativeNextListEntry until it returns IntPtr.Zero. Entries are owned by the enumerator and
    /// must not be released individually.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_get_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeEnumerateListEntry(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainDevice(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseDevice(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceContext(IntPtr p0);

    /// <summary>
    /// The DeviceFrom* constructors return a new device reference, or IntPtr.Zero if no such device
    /// exists. Every non-zero result needs a NativeReleaseDevice.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_syspath", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceFromSyspath(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_devnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceFromDevnum(IntPtr p0, char p1, IntPtr p2);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_subsystem_sysname", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceFromSubsystemSysname(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1, [MarshalAs(UnmanagedType.LPStr)] string p2);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_environment", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceFromEnvironment(IntPtr p0);

    /// <summary>
    /// The parent is not a new reference: it stays attached to the child and is freed with it.
    /// Releasing it separately would unbalance the reference count, and it becomes invalid once the
    /// child is released.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_parent", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeParentDevice(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_parent_with_subsystem_devtype", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeParentDeviceBySubsystem(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1, [MarshalAs(UnmanagedType.LPStr)] string p2);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devpath", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDevicePath(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_subsystem", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSubsystem(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devtype", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceType(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_syspath", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSysPath(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysname", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSysName(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysnum", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSysNum(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devnode", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceNode(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_is_initialized", CharSet = CharSet.Unicode)]
    private static extern int NativeIsDeviceInitialized(IntPtr p0);

    /// <summary>
    /// The links, properties, tags and sysattr lists belong to the device. Their entries and the
    /// strings read from them stay valid only while the device handle is alive.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devlinks_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceLinksEntry(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_properties_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDevicePropertiesEntry(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_tags_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceTagsEntry(IntPtr p0);

    /// <summary>
    /// Returns a null pointer when the property is not set. The NativeUtf8String built from it must
    /// handle that case.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_property_value", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDevicePropertyValue(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_driver", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceDriver(IntPtr p0);

    /// <summary>
    /// dev_t, seqnum and microsecond counts are carried in IntPtr, so their width follows the
    /// process pointer size.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceNumber(IntPtr p0);

    /// <summary>
    /// Set only on devices received from a monitor; enumerated devices have no action.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_action", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceAction(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysattr_value", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSysattrValue(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysattr_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceSysattrEntry(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceSequenceNumber(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_usec_since_initialized", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceUsecSinceInitialized(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_has_tag", CharSet = CharSet.Unicode)]
    private static extern int NativeDeviceHasTag(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_next", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeNextListEntry(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_by_name", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeListEntryByName(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_name", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeListEntryName(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_value", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeListEntryValue(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainMonitor(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseMonitor(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeMonitorContext(IntPtr p0);

    /// <summary>
    /// The second argument names the netlink event source, usually "udev" for events after rule
    /// processing or "kernel" for raw kernel events.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_new_from_netlink", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreateNetlinkMonitor(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_new_from_socket", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreateSocketMonitor(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    /// <summary>
    /// Monitor filters should be added before this call. Filters added afterwards take effect only
    /// after NativeUpdateMonitorFilter.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_enable_receiving", CharSet = CharSet.Unicode)]
    private static extern int NativeEnableMonitorReceiving(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_set_receive_buffer_size", CharSet = CharSet.Unicode)]
    private static extern int NativeSetMonitorBufferSize(IntPtr p0, int p1);

    /// <summary>
    /// The descriptor belongs to the monitor. Use it for polling so that NativeReceiveDevice is
    /// called only when an event is pending. Closing it directly would break the monitor.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_get_fd", CharSet = CharSet.Unicode)]
    private static extern int NativeMonitorFileDescriptor(IntPtr p0);

    /// <summary>
    /// Returns a new device reference that the caller must release, or IntPtr.Zero when no event
    /// could be read.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_receive_device", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeReceiveDevice(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_add_match_subsystem_devtype", CharSet = CharSet.Unicode)]
    private static extern int NativeAddMonitorSubsystemFilter(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1, [MarshalAs(UnmanagedType.LPStr)] string p2);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_add_match_tag", CharSet = CharSet.Unicode)]
    private static extern int NativeAddMonitorTagFilter(IntPtr p0, [MarshalAs(UnmanagedType.LPStr)] string p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_update", CharSet = CharSet.Unicode)]
    private static extern int NativeUpdateMonitorFilter(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_remove", CharSet = CharSet.Unicode)]
    private static extern int NativeRemoveMonitorFilter(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainQueue(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseQueue(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeQueueContext(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeQueueContextCopy(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_udev_is_active", CharSet = CharSet.Unicode)]
    private static extern int NativeIsQueueUdevActive(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_queue_is_empty", CharSet = CharSet.Unicode)]
    private static extern int NativeIsQueueEmpty(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_seqnum_is_finished", CharSet = CharSet.Unicode)]
    private static extern int NativeIsSeqnumFinished(IntPtr p0, IntPtr p1);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_seqnum_sequence_is_finished", CharSet = CharSet.Unicode)]
    private static extern int NativeIsSeqnumSequenceFinished(IntPtr p0, IntPtr p1, IntPtr p2);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_queued_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeQueuedListEntry(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_kernel_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeKernelSeqnum(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_udev_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeUdevSeqnum(IntPtr p0);

    [DllImport("libudev.so.1", EntryPoint = "udev_util_encode_string", CharSet = CharSet.Unicode)]
    private static extern int NativeEncodeString([MarshalAs(UnmanagedType.LPStr)] string p0, IntPtr p1, IntPtr p2);

    /// <summary>
    /// Returns the same context pointer with its reference count raised.
    /// </summary>
    public static IntPtr RetainContext(IntPtr c)
    {
        return NativeRetainContext(c);
    }

    /// <summary>
    /// Drops one reference. The context is freed when the count reaches zero, so it must outlive
    /// every enumerator, device, monitor and queue made from it that still needs it.
    /// </summary>
    public static void ReleaseContext(IntPtr c)
    {
        NativeReleaseContext(c);
    }

    public static IntPtr CreateContext()
    {
        return NativeCreateContext();
    }

    public static int ContextLogPriority(IntPtr c)
    {
        return NativeContextLogPriority(c);
    }

    public static void SetContextLogPriority(IntPtr c, int d)
    {
        NativeSetContextLogPriority(c, d);
    }

    /// <summary>
    /// The NativeUtf8String returned by these getters wraps memory owned by the source libudev
    /// object. Read or copy it before releasing that object.
    /// </summary>
    public static unsafe NativeUtf8String ReadSysPath(IntPtr c)
    {
        return (NativeUtf8String)NativeReadSysPath(c);
    }

    public static unsafe NativeUtf8String ReadDevPath(IntPtr c)
    {
        return (NativeUtf8String)NativeReadDevPath(c);
    }

    public static unsafe NativeUtf8String ReadRunPath(IntPtr c)
    {
        return (NativeUtf8String)NativeReadRunPath(c);
    }

    /// <summary>
    /// libudev only stores this pointer and never dereferences or frees it. Whatever it points to
    /// must be kept alive and freed by the caller.
    /// </summary>
    public static IntPtr ReadUserData(IntPtr c)
    {
        return NativeReadUserData(c);
    }

    public static void WriteUserData(IntPtr c, IntPtr d)
    {
        NativeWriteUserData(c, d);
    }

    public static IntPtr RetainEnumerator(IntPtr c)
    {
        return NativeRetainEnumerator(c);
    }

    public static void ReleaseEnumerator(IntPtr c)
    {
        NativeReleaseEnumerator(c);
    }

    public static IntPtr EnumeratorContext(IntPtr c)
    {
        return NativeEnumeratorContext(c);
    }

    public static IntPtr CreateEnumerator(IntPtr c)
    {
        return NativeCreateEnumerator(c);
    }

    /// <summary>
    /// Match and exclusion calls accumulate on the enumerator. Each added filter further restricts
    /// the next scan.
    /// </summary>
    public static int AddSubsystemMatch(IntPtr c, string d)
    {
        return NativeAddSubsystemMatch(c, d);
    }

    public static int AddSubsystemExclusion(IntPtr c, string d)
    {
        return NativeAddSubsystemExclusion(c, d);
    }

    public static int AddAttributeMatch(IntPtr c, string d, string e)
    {
        return NativeAddAttributeMatch(c, d, e);
    }

    public static int AddAttributeExclusion(IntPtr c, string d, string e)
    {
        return NativeAddAttributeExclusion(c, d, e);
    }

    public static int AddPropertyMatch(IntPtr c, string d, string e)
    {
        return NativeAddPropertyMatch(c, d, e);
    }

    public static int AddTagMatch(IntPtr c, string d)
    {
        return NativeAddTagMatch(c, d);
    }

    public static int AddParentMatch(IntPtr c, IntPtr d)
    {
        return NativeAddParentMatch(c, d);
    }

    public static int IsInitializedMatch(IntPtr c)
    {
        return NativeIsInitializedMatch(c);
    }

    public static int AddSysnameMatch(IntPtr c, string d)
    {
        return NativeAddSysnameMatch(c, d);
    }

    public static int AddSyspathMatch(IntPtr c, string d)
    {
        return NativeAddSyspathMatch(c, d);
    }

    /// <summary>
    /// Returns 0 on success or a negative errno value. The result list is read afterwards from
    /// EnumerateListEntry.
    /// </summary>
    public static int ScanDevices(IntPtr c)
    {
        return NativeScanDevices(c);
    }

    public static int ScanSubsystems(IntPtr c)
    {
        return NativeScanSubsystems(c);
    }

    /// <summary>
    /// Returns IntPtr.Zero for an empty result. Loop with NextListEntry until it returns
    /// IntPtr.Zero.
    /// </summary>
    public static IntPtr EnumerateListEntry(IntPtr c)
    {
        return NativeEnumerateListEntry(c);
    }

    public static IntPtr RetainDevice(IntPtr c)
    {
        return NativeRetainDevice(c);
    }

    public static void ReleaseDevice(IntPtr c)
    {
        NativeReleaseDevice(c);
    }

    public static IntPtr DeviceContext(IntPtr c)
    {
        return NativeDeviceContext(c);
    }

    public static IntPtr DeviceFromSyspath(IntPtr c, string d)
    {
        return NativeDeviceFromSyspath(c, d);
    }

    public static IntPtr DeviceFromDevnum(IntPtr c, char d, IntPtr e)
    {
        return NativeDeviceFromDevnum(c, d, e);
    }

    public static IntPtr DeviceFromSubsystemSysname(IntPtr c, string d, string e)
    {
        return NativeDeviceFromSubsystemSysname(c, d, e);
    }

    public static IntPtr DeviceFromEnvironment(IntPtr c)
    {
        return NativeDeviceFromEnvironment(c);
    }

    /// <summary>
    /// The returned parent is owned by the child device. Do not pass it to ReleaseDevice; call
    /// RetainDevice first if it must outlive the child.
    /// </summary>
    public static IntPtr ParentDevice(IntPtr c)
    {
        return NativeParentDevice(c);
    }

    public static IntPtr ParentDeviceBySubsystem(IntPtr c, string d, string e)
    {
        return NativeParentDeviceBySubsystem(c, d, e);
    }

    public static unsafe NativeUtf8String DevicePath(IntPtr c)
    {
        return (NativeUtf8String)NativeDevicePath(c);
    }

    public static unsafe NativeUtf8String DeviceSubsystem(IntPtr c)
    {
        return (NativeUtf8String)NativeDeviceSubsystem(c);
    }

    public static unsafe NativeUtf8String DeviceType(IntPtr c)
    {
        return (NativeUtf8String)NativeDeviceType(c);
    }

    public static unsafe NativeUtf8String DeviceSysPath(IntPtr c)
    {
        return (NativeUtf8String)NativeDeviceSysPath(c);
    }

    public static unsafe NativeUtf8String DeviceSysName(IntPtr c)
    {
        return (NativeUtf8String)NativeDeviceSysName(c);
    }

    public static unsafe NativeUtf8String DeviceSysNum(IntPtr c)
    {
        return (NativeUtf8String)NativeDeviceSysNum(c);
    }

    public static unsafe NativeUtf8String DeviceNode(IntPtr c)
    {
        return (NativeUtf8String)NativeDeviceNode(c);
    }

    public static int IsDeviceInitialized(IntPtr c)
    {
        return NativeIsDeviceInitialized(c);
    }

    public static IntPtr DeviceLinksEntry(IntPtr c)
    {
        return NativeDeviceLinksEntry(c);
    }

    public static IntPtr DevicePropertiesEntry(IntPtr c)
    {
        return NativeDevicePropertiesEntry(c);
    }

    public static IntPtr DeviceTagsEntry(IntPtr c)
    {
        return NativeDeviceTagsEntry(c);
    }

    /// <summary>
    /// Returns a wrapper around a null pointer when the property is not set.
    /// </summary>
    public static unsafe NativeUtf8String DevicePropertyValue(IntPtr c, string d)
    {
        return (NativeUtf8String)NativeDevicePropertyValue(c, d);
    }

    public static unsafe NativeUtf8String DeviceDriver(IntPtr c)
    {
        return (NativeUtf8String)NativeDeviceDriver(c);
    }

    public static IntPtr DeviceNumber(IntPtr c)
    {
        return NativeDeviceNumber(c);
    }

    public static unsafe NativeUtf8String DeviceAction(IntPtr c)
    {
        return (NativeUtf8String)NativeDeviceAction(c);
    }

    public static unsafe NativeUtf8String DeviceSysattrValue(IntPtr c, string d)
    {
        return (NativeUtf8String)NativeDeviceSysattrValue(c, d);
    }

    public static IntPtr DeviceSysattrEntry(IntPtr c)
    {
        return NativeDeviceSysattrEntry(c);
    }

    public static IntPtr DeviceSequenceNumber(IntPtr c)
    {
        return NativeDeviceSequenceNumber(c);
    }

    public static IntPtr DeviceUsecSinceInitialized(IntPtr c)
    {
        return NativeDeviceUsecSinceInitialized(c);
    }

    public static int DeviceHasTag(IntPtr c, string d)
    {
        return NativeDeviceHasTag(c, d);
    }

    /// <summary>
    /// Returns IntPtr.Zero after the last entry, which ends the iteration.
    /// </summary>
    public static IntPtr NextListEntry(IntPtr c)
    {
        return NativeNextListEntry(c);
    }

    public static IntPtr ListEntryByName(IntPtr c, string d)
    {
        return NativeListEntryByName(c, d);
    }

    /// <summary>
    /// The name and value strings live as long as the list's owning object, not the entry pointer
    /// itself.
    /// </summary>
    public static unsafe NativeUtf8String ListEntryName(IntPtr c)
    {
        return (NativeUtf8String)NativeListEntryName(c);
    }

    public static unsafe NativeUtf8String ListEntryValue(IntPtr c)
    {
        return (NativeUtf8String)NativeListEntryValue(c);
    }

    public static IntPtr RetainMonitor(IntPtr c)
    {
        return NativeRetainMonitor(c);
    }

    public static void ReleaseMonitor(IntPtr c)
    {
        NativeReleaseMonitor(c);
    }

    public static IntPtr MonitorContext(IntPtr c)
    {
        return NativeMonitorContext(c);
    }

    public static IntPtr CreateNetlinkMonitor(IntPtr c, string d)
    {
        return NativeCreateNetlinkMonitor(c, d);
    }

    public static IntPtr CreateSocketMonitor(IntPtr c, string d)
    {
        return NativeCreateSocketMonitor(c, d);
    }

    /// <summary>
    /// Starts delivery of events to the monitor's descriptor. Install filters first, or apply later
    /// changes with UpdateMonitorFilter.
    /// </summary>
    public static int EnableMonitorReceiving(IntPtr c)
    {
        return NativeEnableMonitorReceiving(c);
    }

    /// <summary>
    /// Returns 0 on success or a negative errno value. A larger buffer reduces the risk of dropped
    /// events when many devices change at once.
    /// </summary>
    public static int SetMonitorBufferSize(IntPtr c, int d)
    {
        return NativeSetMonitorBufferSize(c, d);
    }

    public static int MonitorFileDescriptor(IntPtr c)
    {
        return NativeMonitorFileDescriptor(c);
    }

    /// <summary>
    /// Every non-zero result is a new device reference and must be balanced by ReleaseDevice.
    /// </summary>
    public static IntPtr ReceiveDevice(IntPtr c)
    {
        return NativeReceiveDevice(c);
    }

    public static int AddMonitorSubsystemFilter(IntPtr c, string d, string e)
    {
        return NativeAddMonitorSubsystemFilter(c, d, e);
    }

    public static int AddMonitorTagFilter(IntPtr c, string d)
    {
        return NativeAddMonitorTagFilter(c, d);
    }

    /// <summary>
    /// Applies filters added after receiving was enabled. Returns 0 on success or a negative errno
    /// value.
    /// </summary>
    public static int UpdateMonitorFilter(IntPtr c)
    {
        return NativeUpdateMonitorFilter(c);
    }

    public static int RemoveMonitorFilter(IntPtr c)
    {
        return NativeRemoveMonitorFilter(c);
    }

    public static IntPtr RetainQueue(IntPtr c)
    {
        return NativeRetainQueue(c);
    }

    public static void ReleaseQueue(IntPtr c)
    {
        NativeReleaseQueue(c);
    }

    public static IntPtr QueueContext(IntPtr c)
    {
        return NativeQueueContext(c);
    }

    public static IntPtr QueueContextCopy(IntPtr c)
    {
        return NativeQueueContextCopy(c);
    }

    public static int IsQueueUdevActive(IntPtr c)
    {
        return NativeIsQueueUdevActive(c);
    }

    public static int IsQueueEmpty(IntPtr c)
    {
        return NativeIsQueueEmpty(c);
    }

    public static int IsSeqnumFinished(IntPtr c, IntPtr d)
    {
        return NativeIsSeqnumFinished(c, d);
    }

    public static int IsSeqnumSequenceFinished(IntPtr c, IntPtr d, IntPtr e)
    {
        return NativeIsSeqnumSequenceFinished(c, d, e);
    }

    public static IntPtr QueuedListEntry(IntPtr c)
    {
        return NativeQueuedListEntry(c);
    }

    public static IntPtr KernelSeqnum(IntPtr c)
    {
        return NativeKernelSeqnum(c);
    }

    public static IntPtr UdevSeqnum(IntPtr c)
    {
        return NativeUdevSeqnum(c);
    }

    public static int EncodeString(string c, IntPtr d, IntPtr e)
    {
        return NativeEncodeString(c, d, e);
    }
}
