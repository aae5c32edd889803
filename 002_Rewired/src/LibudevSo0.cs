using System;
using System.Runtime.InteropServices;

/// <summary>
/// Thin public wrappers over libudev entry points. Every IntPtr is a raw native handle; nothing
/// here counts references or frees memory, so each Create or Retain call must be paired with the
/// matching Release call by the caller, or the native object leaks.
/// </summary>
internal static class LibudevSo0 {
    /// <summary>
    /// The DllImport attributes repeat the literal instead of using this constant, so changing the
    /// library name here alone does not change which library is loaded.
    /// </summary>
    public const string LibraryName = "libudev.so.0";

    [DllImport("libudev.so.0", EntryPoint = "udev_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevRef(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_unref", CharSet = CharSet.Unicode)]
    private static extern void UdevUnref(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_new", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevNew();

    [DllImport("libudev.so.0", EntryPoint = "udev_get_log_priority", CharSet = CharSet.Unicode)]
    private static extern int UdevGetLogPriority(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_set_log_priority", CharSet = CharSet.Unicode)]
    private static extern void UdevSetLogPriority(IntPtr udev, int priority);

    [DllImport("libudev.so.0", EntryPoint = "udev_get_sys_path", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevGetSysPath(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_get_dev_path", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevGetDevPath(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_get_run_path", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevGetRunPath(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_get_userdata", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevGetUserData(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_set_userdata", CharSet = CharSet.Unicode)]
    private static extern void UdevSetUserData(IntPtr udev, IntPtr userdata);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevEnumerateRef(IntPtr enumerate);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_unref", CharSet = CharSet.Unicode)]
    private static extern void UdevEnumerateUnref(IntPtr enumerate);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevEnumerateGetUdev(IntPtr enumerate);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_new", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevEnumerateNew(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_match_subsystem", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchSubsystem(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string subsystem);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_nomatch_subsystem", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddNomatchSubsystem(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string subsystem);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_match_sysattr", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchSysattr(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysattr, [MarshalAs(UnmanagedType.LPStr)] string value);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_nomatch_sysattr", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddNomatchSysattr(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysattr, [MarshalAs(UnmanagedType.LPStr)] string value);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_match_property", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchProperty(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string property, [MarshalAs(UnmanagedType.LPStr)] string value);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_match_tag", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchTag(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string tag);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_match_parent", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchParent(IntPtr enumerate, IntPtr parent);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_match_is_initialized", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchIsInitialized(IntPtr enumerate);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_match_sysname", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchSysname(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysname);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_add_syspath", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateAddSyspath(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string syspath);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_scan_devices", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateScanDevices(IntPtr enumerate);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_scan_subsystems", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateScanSubsystems(IntPtr enumerate);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_get_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevEnumerateGetListEntry(IntPtr enumerate);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceRef(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_unref", CharSet = CharSet.Unicode)]
    private static extern void UdevDeviceUnref(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetUdev(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_new_from_syspath", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceNewFromSyspath(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string syspath);

    /// <summary>
    /// The marshalled char is the single-letter device type that libudev expects, such as 'c' for a
    /// character device. The device number travels as an IntPtr, so its width follows the process
    /// pointer size.
    /// </summary>
    [DllImport("libudev.so.0", EntryPoint = "udev_device_new_from_devnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceNewFromDevnum(IntPtr udev, char type, IntPtr devnum);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_new_from_subsystem_sysname", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceNewFromSubsystemSysname(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string sysname);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_new_from_environment", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceNewFromEnvironment(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_parent", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetParent(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_parent_with_subsystem_devtype", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetParentWithSubsystemDevtype(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string devtype);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_devpath", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetDevpath(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_subsystem", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetSubsystem(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_devtype", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetDevtype(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_syspath", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetSyspath(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_sysname", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetSysname(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_sysnum", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetSysnum(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_devnode", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetDevnode(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_is_initialized", CharSet = CharSet.Unicode)]
    private static extern int UdevDeviceGetIsInitialized(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_devlinks_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetDevlinksListEntry(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_properties_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetPropertiesListEntry(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_tags_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetTagsListEntry(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_property_value", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetPropertyValue(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string key);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_driver", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetDriver(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_devnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetDevnum(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_action", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetAction(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_sysattr_value", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevDeviceGetSysattrValue(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string sysattr);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_sysattr_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetSysattrListEntry(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetSeqnum(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_get_usec_since_initialized", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceGetUsecSinceInitialized(IntPtr device);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_has_tag", CharSet = CharSet.Unicode)]
    private static extern int UdevDeviceHasTag(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string tag);

    [DllImport("libudev.so.0", EntryPoint = "udev_list_entry_get_next", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevListEntryGetNext(IntPtr entry);

    [DllImport("libudev.so.0", EntryPoint = "udev_list_entry_get_by_name", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevListEntryGetByName(IntPtr entry, [MarshalAs(UnmanagedType.LPStr)] string name);

    [DllImport("libudev.so.0", EntryPoint = "udev_list_entry_get_name", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevListEntryGetName(IntPtr entry);

    [DllImport("libudev.so.0", EntryPoint = "udev_list_entry_get_value", CharSet = CharSet.Unicode)]
    private static unsafe extern void* UdevListEntryGetValue(IntPtr entry);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevMonitorRef(IntPtr monitor);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_unref", CharSet = CharSet.Unicode)]
    private static extern void UdevMonitorUnref(IntPtr monitor);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevMonitorGetUdev(IntPtr monitor);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_new_from_netlink", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevMonitorNewFromNetlink(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string name);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_new_from_socket", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevMonitorNewFromSocket(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string socketPath);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_enable_receiving", CharSet = CharSet.Unicode)]
    private static extern int UdevMonitorEnableReceiving(IntPtr monitor);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_set_receive_buffer_size", CharSet = CharSet.Unicode)]
    private static extern int UdevMonitorSetReceiveBufferSize(IntPtr monitor, int size);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_get_fd", CharSet = CharSet.Unicode)]
    private static extern int UdevMonitorGetFd(IntPtr monitor);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_receive_device", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevMonitorReceiveDevice(IntPtr monitor);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_filter_add_match_subsystem_devtype", CharSet = CharSet.Unicode)]
    private static extern int UdevMonitorFilterAddMatchSubsystemDevtype(IntPtr monitor, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string devtype);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_filter_add_match_tag", CharSet = CharSet.Unicode)]
    private static extern int UdevMonitorFilterAddMatchTag(IntPtr monitor, [MarshalAs(UnmanagedType.LPStr)] string tag);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_filter_update", CharSet = CharSet.Unicode)]
    private static extern int UdevMonitorFilterUpdate(IntPtr monitor);

    [DllImport("libudev.so.0", EntryPoint = "udev_monitor_filter_remove", CharSet = CharSet.Unicode)]
    private static extern int UdevMonitorFilterRemove(IntPtr monitor);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevQueueRef(IntPtr queue);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_unref", CharSet = CharSet.Unicode)]
    private static extern void UdevQueueUnref(IntPtr queue);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevQueueGetUdev(IntPtr queue);

    /// <summary>
    /// This binds the same native entry point as the declaration above under a second managed name,
    /// so both wrappers behave identically.
    /// </summary>
    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevQueueGetUdevAlt(IntPtr queue);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_udev_is_active", CharSet = CharSet.Unicode)]
    private static extern int UdevQueueGetUdevIsActive(IntPtr queue);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_queue_is_empty", CharSet = CharSet.Unicode)]
    private static extern int UdevQueueGetQueueIsEmpty(IntPtr queue);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_seqnum_is_finished", CharSet = CharSet.Unicode)]
    private static extern int UdevQueueGetSeqnumIsFinished(IntPtr queue, IntPtr seqnum);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_seqnum_sequence_is_finished", CharSet = CharSet.Unicode)]
    private static extern int UdevQueueGetSeqnumSequenceIsFinished(IntPtr queue, IntPtr start, IntPtr end);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_queued_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevQueueGetQueuedListEntry(IntPtr queue);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_kernel_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevQueueGetKernelSeqnum(IntPtr queue);

    [DllImport("libudev.so.0", EntryPoint = "udev_queue_get_udev_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevQueueGetUdevSeqnum(IntPtr queue);

    [DllImport("libudev.so.0", EntryPoint = "udev_util_encode_string", CharSet = CharSet.Unicode)]
    private static extern int UdevUtilEncodeString([MarshalAs(UnmanagedType.LPStr)] string str, IntPtr buffer, IntPtr length);

    /// <summary>
    /// Adds a reference to the context and returns the same handle. Every Retain needs a matching
    /// ReleaseContext.
    /// </summary>
    public static IntPtr RetainContext(IntPtr c) {
        return UdevRef(c);
    }

    /// <summary>
    /// Drops one reference. Once the count reaches zero, every enumerator, device and monitor still
    /// holding that context handle can no longer be used.
    /// </summary>
    public static void ReleaseContext(IntPtr c) {
        UdevUnref(c);
    }

    /// <summary>
    /// A null result means the context could not be created; check it before passing it to any
    /// other call.
    /// </summary>
    public static IntPtr CreateContext() {
        return UdevNew();
    }

    public static int GetLogPriority(IntPtr c) {
        return UdevGetLogPriority(c);
    }

    public static void SetLogPriority(IntPtr c, int d) {
        UdevSetLogPriority(c, d);
    }

    /// <summary>
    /// The conversion to NativeUtf8String wraps the pointer without taking ownership of it. A null
    /// pointer from the library flows through unchanged.
    /// </summary>
    public static unsafe NativeUtf8String GetSysPath(IntPtr c) {
        return (NativeUtf8String)UdevGetSysPath(c);
    }

    public static unsafe NativeUtf8String GetDevPath(IntPtr c) {
        return (NativeUtf8String)UdevGetDevPath(c);
    }

    public static unsafe NativeUtf8String GetRunPath(IntPtr c) {
        return (NativeUtf8String)UdevGetRunPath(c);
    }

    public static IntPtr GetUserData(IntPtr c) {
        return UdevGetUserData(c);
    }

    public static void SetUserData(IntPtr c, IntPtr d) {
        UdevSetUserData(c, d);
    }

    public static IntPtr RetainEnumerator(IntPtr c) {
        return UdevEnumerateRef(c);
    }

    public static void ReleaseEnumerator(IntPtr c) {
        UdevEnumerateUnref(c);
    }

    public static IntPtr GetEnumeratorContext(IntPtr c) {
        return UdevEnumerateGetUdev(c);
    }

    /// <summary>
    /// The enumerator takes its own reference to the context, but it must still be released with
    /// ReleaseEnumerator.
    /// </summary>
    public static IntPtr CreateEnumerator(IntPtr c) {
        return UdevEnumerateNew(c);
    }

    /// <summary>
    /// Match rules accumulate on the enumerator and take effect at the next ScanDevices call. They
    /// have no effect once a scan has already run.
    /// </summary>
    public static int AddMatchSubsystem(IntPtr c, string d) {
        return UdevEnumerateAddMatchSubsystem(c, d);
    }

    public static int AddNoMatchSubsystem(IntPtr c, string d) {
        return UdevEnumerateAddNomatchSubsystem(c, d);
    }

    public static int AddMatchSysattr(IntPtr c, string d, string e) {
        return UdevEnumerateAddMatchSysattr(c, d, e);
    }

    public static int AddNoMatchSysattr(IntPtr c, string d, string e) {
        return UdevEnumerateAddNomatchSysattr(c, d, e);
    }

    public static int AddMatchProperty(IntPtr c, string d, string e) {
        return UdevEnumerateAddMatchProperty(c, d, e);
    }

    public static int AddMatchTag(IntPtr c, string d) {
        return UdevEnumerateAddMatchTag(c, d);
    }

    public static int AddMatchParent(IntPtr c, IntPtr d) {
        return UdevEnumerateAddMatchParent(c, d);
    }

    /// <summary>
    /// Adds an "initialized only" match rule to the enumerator. Like the other Add calls, it
    /// returns the native status code.
    /// </summary>
    public static int AddMatchIsInitialized(IntPtr c) {
        return UdevEnumerateAddMatchIsInitialized(c);
    }

    public static int AddMatchSysname(IntPtr c, string d) {
        return UdevEnumerateAddMatchSysname(c, d);
    }

    public static int AddSyspath(IntPtr c, string d) {
        return UdevEnumerateAddSyspath(c, d);
    }

    /// <summary>
    /// A negative return means the scan failed. In that case the entry list read afterwards may be
    /// empty or missing.
    /// </summary>
    public static int ScanDevices(IntPtr c) {
        return UdevEnumerateScanDevices(c);
    }

    public static int ScanSubsystems(IntPtr c) {
        return UdevEnumerateScanSubsystems(c);
    }

    /// <summary>
    /// Returns the head of a linked list owned by the enumerator. Walk it with GetNextListEntry
    /// until a null entry is reached, and stop using it once the enumerator is released. An empty
    /// result is a null head.
    /// </summary>
    public static IntPtr GetEnumeratedEntries(IntPtr c) {
        return UdevEnumerateGetListEntry(c);
    }

    public static IntPtr RetainDevice(IntPtr c) {
        return UdevDeviceRef(c);
    }

    public static void ReleaseDevice(IntPtr c) {
        UdevDeviceUnref(c);
    }

    public static IntPtr GetDeviceContext(IntPtr c) {
        return UdevDeviceGetUdev(c);
    }

    /// <summary>
    /// Returns a new device reference that the caller owns and must pass to ReleaseDevice. A null
    /// result means no device exists at that path.
    /// </summary>
    public static IntPtr CreateDeviceFromSyspath(IntPtr c, string d) {
        return UdevDeviceNewFromSyspath(c, d);
    }

    public static IntPtr CreateDeviceFromDevnum(IntPtr c, char d, IntPtr e) {
        return UdevDeviceNewFromDevnum(c, d, e);
    }

    public static IntPtr CreateDeviceFromSubsystemSysname(IntPtr c, string d, string e) {
        return UdevDeviceNewFromSubsystemSysname(c, d, e);
    }

    public static IntPtr CreateDeviceFromEnvironment(IntPtr c) {
        return UdevDeviceNewFromEnvironment(c);
    }

    /// <summary>
    /// The parent returned here is owned by the child device and carries no extra reference. Never
    /// release it directly; it stays valid only while the child is alive.
    /// </summary>
    public static IntPtr GetParentDevice(IntPtr c) {
        return UdevDeviceGetParent(c);
    }

    /// <summary>
    /// Both strings filter the search, and a null devtype matches any devtype. Ownership is the
    /// same as for GetParentDevice.
    /// </summary>
    public static IntPtr GetParentDeviceByType(IntPtr c, string d, string e) {
        return UdevDeviceGetParentWithSubsystemDevtype(c, d, e);
    }

    public static unsafe NativeUtf8String GetDevPathString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetDevpath(c);
    }

    public static unsafe NativeUtf8String GetSubsystemString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetSubsystem(c);
    }

    public static unsafe NativeUtf8String GetDevTypeString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetDevtype(c);
    }

    public static unsafe NativeUtf8String GetSyspathString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetSyspath(c);
    }

    public static unsafe NativeUtf8String GetSysnameString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetSysname(c);
    }

    public static unsafe NativeUtf8String GetSysnumString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetSysnum(c);
    }

    public static unsafe NativeUtf8String GetDevnodeString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetDevnode(c);
    }

    /// <summary>
    /// The native call returns 1 for initialized and 0 otherwise, and the wrapper passes that int
    /// through instead of converting it to a bool.
    /// </summary>
    public static int IsDeviceInitialized(IntPtr c) {
        return UdevDeviceGetIsInitialized(c);
    }

    /// <summary>
    /// The devlinks, properties, tags and sysattr lists belong to the device and share its
    /// lifetime.
    /// </summary>
    public static IntPtr GetDevlinksEntry(IntPtr c) {
        return UdevDeviceGetDevlinksListEntry(c);
    }

    public static IntPtr GetPropertiesEntry(IntPtr c) {
        return UdevDeviceGetPropertiesListEntry(c);
    }

    public static IntPtr GetTagsEntry(IntPtr c) {
        return UdevDeviceGetTagsListEntry(c);
    }

    public static unsafe NativeUtf8String GetPropertyValue(IntPtr c, string d) {
        return (NativeUtf8String)UdevDeviceGetPropertyValue(c, d);
    }

    public static unsafe NativeUtf8String GetDriverString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetDriver(c);
    }

    /// <summary>
    /// Returns the combined major and minor device number, widened to pointer size.
    /// </summary>
    public static IntPtr GetDevnum(IntPtr c) {
        return UdevDeviceGetDevnum(c);
    }

    /// <summary>
    /// The action string is set only on devices received from a monitor, and names the change, such
    /// as add or remove. Devices obtained by enumeration yield a null pointer here.
    /// </summary>
    public static unsafe NativeUtf8String GetActionString(IntPtr c) {
        return (NativeUtf8String)UdevDeviceGetAction(c);
    }

    public static unsafe NativeUtf8String GetSysattrValue(IntPtr c, string d) {
        return (NativeUtf8String)UdevDeviceGetSysattrValue(c, d);
    }

    public static IntPtr GetSysattrEntry(IntPtr c) {
        return UdevDeviceGetSysattrListEntry(c);
    }

    public static IntPtr GetSeqnum(IntPtr c) {
        return UdevDeviceGetSeqnum(c);
    }

    public static IntPtr GetUsecSinceInitialized(IntPtr c) {
        return UdevDeviceGetUsecSinceInitialized(c);
    }

    public static int HasTag(IntPtr c, string d) {
        return UdevDeviceHasTag(c, d);
    }

    /// <summary>
    /// Returns null after the last entry. Loops must test for that before reading a name or value
    /// from the entry.
    /// </summary>
    public static IntPtr GetNextListEntry(IntPtr c) {
        return UdevListEntryGetNext(c);
    }

    public static IntPtr GetListEntryByName(IntPtr c, string d) {
        return UdevListEntryGetByName(c, d);
    }

    /// <summary>
    /// Names and values point into the list entry, so they are valid only for as long as the list's
    /// owner is.
    /// </summary>
    public static unsafe NativeUtf8String GetEntryName(IntPtr c) {
        return (NativeUtf8String)UdevListEntryGetName(c);
    }

    public static unsafe NativeUtf8String GetEntryValue(IntPtr c) {
        return (NativeUtf8String)UdevListEntryGetValue(c);
    }

    public static IntPtr RetainMonitor(IntPtr c) {
        return UdevMonitorRef(c);
    }

    public static void ReleaseMonitor(IntPtr c) {
        UdevMonitorUnref(c);
    }

    public static IntPtr GetMonitorContext(IntPtr c) {
        return UdevMonitorGetUdev(c);
    }

    /// <summary>
    /// The string picks the netlink event source, such as "udev". A null result means the monitor
    /// could not be created.
    /// </summary>
    public static IntPtr CreateMonitorFromNetlink(IntPtr c, string d) {
        return UdevMonitorNewFromNetlink(c, d);
    }

    public static IntPtr CreateMonitorFromSocket(IntPtr c, string d) {
        return UdevMonitorNewFromSocket(c, d);
    }

    /// <summary>
    /// Filters should be added before this call. Filters added afterwards take effect only after
    /// UpdateFilter.
    /// </summary>
    public static int EnableReceiving(IntPtr c) {
        return UdevMonitorEnableReceiving(c);
    }

    public static int SetReceiveBufferSize(IntPtr c, int d) {
        return UdevMonitorSetReceiveBufferSize(c, d);
    }

    /// <summary>
    /// The descriptor can be polled to learn when events are waiting. It belongs to the monitor and
    /// must not be closed by the caller.
    /// </summary>
    public static int GetMonitorFd(IntPtr c) {
        return UdevMonitorGetFd(c);
    }

    /// <summary>
    /// Returns a new device reference that must be released. A null result means nothing was ready
    /// or the receive failed, so polling callers should treat null as "no event" and not as an
    /// error to stop on.
    /// </summary>
    public static IntPtr ReceiveDevice(IntPtr c) {
        return UdevMonitorReceiveDevice(c);
    }

    public static int AddFilterSubsystemDevtype(IntPtr c, string d, string e) {
        return UdevMonitorFilterAddMatchSubsystemDevtype(c, d, e);
    }

    public static int AddFilterTag(IntPtr c, string d) {
        return UdevMonitorFilterAddMatchTag(c, d);
    }

    public static int UpdateFilter(IntPtr c) {
        return UdevMonitorFilterUpdate(c);
    }

    /// <summary>
    /// Clears every installed filter, so the monitor again passes all events.
    /// </summary>
    public static int RemoveFilter(IntPtr c) {
        return UdevMonitorFilterRemove(c);
    }

    public static IntPtr RetainQueue(IntPtr c) {
        return UdevQueueRef(c);
    }

    public static void ReleaseQueue(IntPtr c) {
        UdevQueueUnref(c);
    }

    public static IntPtr GetQueueContext(IntPtr c) {
        return UdevQueueGetUdev(c);
    }

    public static IntPtr GetQueueContextAlt(IntPtr c) {
        return UdevQueueGetUdevAlt(c);
    }

    /// <summary>
    /// The int results from the queue queries are status flags, passed through unconverted.
    /// </summary>
    public static int IsQueueUdevActive(IntPtr c) {
        return UdevQueueGetUdevIsActive(c);
    }

    public static int IsQueueEmpty(IntPtr c) {
        return UdevQueueGetQueueIsEmpty(c);
    }

    public static int IsSeqnumFinished(IntPtr c, IntPtr d) {
        return UdevQueueGetSeqnumIsFinished(c, d);
    }

    public static int IsSeqnumSequenceFinished(IntPtr c, IntPtr d, IntPtr e) {
        return UdevQueueGetSeqnumSequenceIsFinished(c, d, e);
    }

    public static IntPtr GetQueuedEntry(IntPtr c) {
        return UdevQueueGetQueuedListEntry(c);
    }

    public static IntPtr GetKernelSeqnum(IntPtr c) {
        return UdevQueueGetKernelSeqnum(c);
    }

    public static IntPtr GetUdevSeqnum(IntPtr c) {
        return UdevQueueGetUdevSeqnum(c);
    }

    public static int EncodeString(string c, IntPtr d, IntPtr e) {
        return UdevUtilEncodeString(c, d, e);
    }
}
