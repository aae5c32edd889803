/*
 * Binds the native libudev device library through P/Invoke and re-exposes each native function as
 * a public static wrapper with a descriptive name. Every private extern maps one native entry
 * point, and each public method forwards its arguments unchanged and returns the native result
 * without checking it, so callers receive raw handles, status ints and null pointers as libudev
 * produced them. Context, enumerator, device, monitor and queue handles are plain IntPtr values
 * governed by libudev reference counting: a handle from a Create or Retain call must be balanced
 * by the matching Release. String getters hand back the native char pointer cast to
 * NativeUtf8String, so the text stays in memory owned by the object it came from. A typical flow
 * is CreateContext, then an enumerator or monitor built on that context, then device and
 * list-entry calls on what they yield.
 */
using System;
using System.Runtime.InteropServices;

internal static class LibudevSo0 {
    /// <summary>
    /// Equal to the literal in every DllImport below, which repeat the name rather than reference
    /// this constant, so editing it alone does not change which library is loaded.
    /// </summary>
    public const string LibraryName = "libudev.so.0";

    /// <summary>
    /// Each private extern binds the libudev function named in its EntryPoint. CharSet.Unicode does
    /// not decide how the string parameters here travel, because each carries an explicit LPStr
    /// marshaling that passes a null-terminated narrow string; that temporary native copy lives
    /// only for the duration of the call.
    /// </summary>
    [DllImport("libudev.so.0", EntryPoint = "udev_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevRef(IntPtr udev);

    [DllImport("libudev.so.0", EntryPoint = "udev_unref", CharSet = CharSet.Unicode)]
    private static extern void UdevUnref(IntPtr udev);

    /// <summary>
    /// udev_new yields a fresh context holding one reference, or null if libudev could not create
    /// it.
    /// </summary>
    [DllImport("libudev.so.0", EntryPoint = "udev_new", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevNew();

    [DllImport("libudev.so.0", EntryPoint = "udev_get_log_priority", CharSet = CharSet.Unicode)]
    private static extern int UdevGetLogPriority(IntPtr udev);

    /// <summary>
    /// The priority follows syslog levels, so a higher number means more verbose logging.
    /// </summary>
    [DllImport("libudev.so.0", EntryPoint = "udev_set_log_priority", CharSet = CharSet.Unicode)]
    private static extern void UdevSetLogPriority(IntPtr udev, int priority);

    /// <summary>
    /// Declared as void* rather than string: a string return would make the marshaler free the
    /// returned buffer, which belongs to libudev. All the other string getters follow the same
    /// pattern for the same reason.
    /// </summary>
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

    /// <summary>
    /// The new enumerator keeps its own reference to the context it was created from.
    /// </summary>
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

    /// <summary>
    /// Rules added with the AddMatch and AddNoMatch calls are applied here, when sysfs is walked;
    /// rules added afterwards have no effect until the next scan.
    /// </summary>
    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_scan_devices", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateScanDevices(IntPtr enumerate);

    [DllImport("libudev.so.0", EntryPoint = "udev_enumerate_scan_subsystems", CharSet = CharSet.Unicode)]
    private static extern int UdevEnumerateScanSubsystems(IntPtr enumerate);

    /// <summary>
    /// Returns the head of the result list, or null when the last scan found nothing.
    /// </summary>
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

    [DllImport("libudev.so.0", EntryPoint = "udev_device_new_from_devnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceNewFromDevnum(IntPtr udev, char type, IntPtr devnum);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_new_from_subsystem_sysname", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceNewFromSubsystemSysname(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string sysname);

    [DllImport("libudev.so.0", EntryPoint = "udev_device_new_from_environment", CharSet = CharSet.Unicode)]
    private static extern IntPtr UdevDeviceNewFromEnvironment(IntPtr udev);

    /// <summary>
    /// The parent returned by udev_device_get_parent is owned by the child device and is released
    /// together with it.
    /// </summary>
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

    /// <summary>
    /// Yields null after the final entry, which ends a traversal loop.
    /// </summary>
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

    /// <summary>
    /// Returns a new device reference for one pending event, or null when nothing could be read.
    /// </summary>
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
    /// Binds the same udev_queue_get_udev entry point as UdevQueueGetUdev under a second managed
    /// name, so both return the same value for the same queue.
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
    /// Increments the native reference count and returns the same handle, so every call needs one
    /// more ReleaseContext to balance it.
    /// </summary>
    public static IntPtr RetainContext(IntPtr udev) {
        return UdevRef(udev);
    }

    /// <summary>
    /// Drops one reference; once the count reaches zero the context is freed and every copy of this
    /// IntPtr becomes invalid.
    /// </summary>
    public static void ReleaseContext(IntPtr udev) {
        UdevUnref(udev);
    }

    /// <summary>
    /// Entry point for all other work here: enumerators, devices made from paths or numbers, and
    /// monitors are all created from the handle this returns. Returns IntPtr.Zero on failure, which
    /// callers must check before passing it on.
    /// </summary>
    public static IntPtr CreateContext() {
        return UdevNew();
    }

    /// <summary>
    /// Reads the context's current syslog-style logging level.
    /// </summary>
    public static int GetLogPriority(IntPtr udev) {
        return UdevGetLogPriority(udev);
    }

    public static void SetLogPriority(IntPtr udev, int priority) {
        UdevSetLogPriority(udev, priority);
    }

    /// <summary>
    /// The pointer stays valid only while the context is alive; copy it into a managed string if it
    /// must outlive a ReleaseContext.
    /// </summary>
    public static unsafe NativeUtf8String GetSysPath(IntPtr udev) {
        return (NativeUtf8String)UdevGetSysPath(udev);
    }

    public static unsafe NativeUtf8String GetDevPath(IntPtr udev) {
        return (NativeUtf8String)UdevGetDevPath(udev);
    }

    public static unsafe NativeUtf8String GetRunPath(IntPtr udev) {
        return (NativeUtf8String)UdevGetRunPath(udev);
    }

    /// <summary>
    /// Returns whatever opaque pointer was last stored with SetUserData; libudev never interprets
    /// it, and the lifetime of what it points to is the caller's concern.
    /// </summary>
    public static IntPtr GetUserData(IntPtr udev) {
        return UdevGetUserData(udev);
    }

    public static void SetUserData(IntPtr udev, IntPtr userdata) {
        UdevSetUserData(udev, userdata);
    }

    /// <summary>
    /// Adds a reference to the enumerator and returns the same handle; balance it with
    /// ReleaseEnumerator.
    /// </summary>
    public static IntPtr RetainEnumerator(IntPtr enumerate) {
        return UdevEnumerateRef(enumerate);
    }

    /// <summary>
    /// After the last reference is dropped, the enumerator and every list entry it produced become
    /// invalid.
    /// </summary>
    public static void ReleaseEnumerator(IntPtr enumerate) {
        UdevEnumerateUnref(enumerate);
    }

    /// <summary>
    /// Returns the context the enumerator was built on without adding a reference, so the result
    /// must not be released.
    /// </summary>
    public static IntPtr GetEnumeratorContext(IntPtr enumerate) {
        return UdevEnumerateGetUdev(enumerate);
    }

    /// <summary>
    /// Starts an empty rule set; with no match rules added, ScanDevices lists every device.
    /// </summary>
    public static IntPtr CreateEnumerator(IntPtr udev) {
        return UdevEnumerateNew(udev);
    }

    /// <summary>
    /// Subsystem names are matched as shell glob patterns. The rule only takes effect at the next
    /// ScanDevices. Returns 0 on success or a negative error code.
    /// </summary>
    public static int AddMatchSubsystem(IntPtr enumerate, string subsystem) {
        return UdevEnumerateAddMatchSubsystem(enumerate, subsystem);
    }

    /// <summary>
    /// Excludes devices whose subsystem matches the glob, letting a broad scan drop unwanted
    /// groups.
    /// </summary>
    public static int AddNoMatchSubsystem(IntPtr enumerate, string subsystem) {
        return UdevEnumerateAddNomatchSubsystem(enumerate, subsystem);
    }

    /// <summary>
    /// A null value matches any device that has the attribute at all, whatever its content.
    /// </summary>
    public static int AddMatchSysattr(IntPtr enumerate, string sysattr, string value) {
        return UdevEnumerateAddMatchSysattr(enumerate, sysattr, value);
    }

    /// <summary>
    /// Excludes devices whose sysfs attribute matches the given value.
    /// </summary>
    public static int AddNoMatchSysattr(IntPtr enumerate, string sysattr, string value) {
        return UdevEnumerateAddNomatchSysattr(enumerate, sysattr, value);
    }

    /// <summary>
    /// Filters on a udev property such as one set by rules; the property is compared by name
    /// against the device's property list.
    /// </summary>
    public static int AddMatchProperty(IntPtr enumerate, string property, string value) {
        return UdevEnumerateAddMatchProperty(enumerate, property, value);
    }

    /// <summary>
    /// Keeps only devices carrying the given tag.
    /// </summary>
    public static int AddMatchTag(IntPtr enumerate, string tag) {
        return UdevEnumerateAddMatchTag(enumerate, tag);
    }

    /// <summary>
    /// Restricts results to the given parent device and the devices below it in the sysfs tree.
    /// </summary>
    public static int AddMatchParent(IntPtr enumerate, IntPtr parent) {
        return UdevEnumerateAddMatchParent(enumerate, parent);
    }

    /// <summary>
    /// Adds an "initialized only" match rule to the enumerator. Like the other Add calls, it
    /// returns the native status code.
    /// </summary>
    public static int AddMatchIsInitialized(IntPtr enumerate) {
        // Restricts results to devices that udev has already processed.
        return UdevEnumerateAddMatchIsInitialized(enumerate);
    }

    /// <summary>
    /// Sysnames are matched as globs, so a pattern ending in an asterisk selects every numbered
    /// variant of a name.
    /// </summary>
    public static int AddMatchSysname(IntPtr enumerate, string sysname) {
        return UdevEnumerateAddMatchSysname(enumerate, sysname);
    }

    /// <summary>
    /// Adds a device by its sysfs path straight to the result list, without running it through the
    /// match rules.
    /// </summary>
    public static int AddSyspath(IntPtr enumerate, string syspath) {
        return UdevEnumerateAddSyspath(enumerate, syspath);
    }

    /// <summary>
    /// Rebuilds the enumerator's list from sysfs using the current rules; entries from an earlier
    /// scan are invalid afterwards. Returns 0 on success or a negative error code.
    /// </summary>
    public static int ScanDevices(IntPtr enumerate) {
        return UdevEnumerateScanDevices(enumerate);
    }

    /// <summary>
    /// Lists subsystems and drivers instead of devices, filling the same list that
    /// GetEnumeratedEntries returns.
    /// </summary>
    public static int ScanSubsystems(IntPtr enumerate) {
        return UdevEnumerateScanSubsystems(enumerate);
    }

    /// <summary>
    /// Each entry name is a device syspath: walk the list with GetNextListEntry until it yields
    /// null, and pass each name to CreateDeviceFromSyspath to get a device handle. Entries belong
    /// to the enumerator and must not be released.
    /// </summary>
    public static IntPtr GetEnumeratedEntries(IntPtr enumerate) {
        return UdevEnumerateGetListEntry(enumerate);
    }

    /// <summary>
    /// Adds a device reference and returns the same handle; balance it with ReleaseDevice.
    /// </summary>
    public static IntPtr RetainDevice(IntPtr device) {
        return UdevDeviceRef(device);
    }

    /// <summary>
    /// Drops one reference; once none remain, every string and list entry read from the device
    /// becomes invalid.
    /// </summary>
    public static void ReleaseDevice(IntPtr device) {
        UdevDeviceUnref(device);
    }

    /// <summary>
    /// Returns the owning context without adding a reference.
    /// </summary>
    public static IntPtr GetDeviceContext(IntPtr device) {
        return UdevDeviceGetUdev(device);
    }

    /// <summary>
    /// Returns null when no device exists at that sysfs path; the result must be released with
    /// ReleaseDevice.
    /// </summary>
    public static IntPtr CreateDeviceFromSyspath(IntPtr udev, string syspath) {
        return UdevDeviceNewFromSyspath(udev, syspath);
    }

    /// <summary>
    /// The type selects the device class: 'c' for character devices, 'b' for block devices.
    /// </summary>
    public static IntPtr CreateDeviceFromDevnum(IntPtr udev, char type, IntPtr devnum) {
        return UdevDeviceNewFromDevnum(udev, type, devnum);
    }

    /// <summary>
    /// Looks up a device by subsystem and name instead of by full path; null if none matches.
    /// </summary>
    public static IntPtr CreateDeviceFromSubsystemSysname(IntPtr udev, string subsystem, string sysname) {
        return UdevDeviceNewFromSubsystemSysname(udev, subsystem, sysname);
    }

    /// <summary>
    /// Builds a device from the environment variables udev sets when it runs a helper program;
    /// outside that setting it finds nothing to build from.
    /// </summary>
    public static IntPtr CreateDeviceFromEnvironment(IntPtr udev) {
        return UdevDeviceNewFromEnvironment(udev);
    }

    /// <summary>
    /// The parent belongs to the child device: do not release it, and stop using it once the child
    /// is released. Returns null at the top of the tree.
    /// </summary>
    public static IntPtr GetParentDevice(IntPtr device) {
        return UdevDeviceGetParent(device);
    }

    /// <summary>
    /// Walks up the tree to the nearest ancestor whose subsystem, and devtype when it is non-null,
    /// match; the same ownership rule as GetParentDevice applies.
    /// </summary>
    public static IntPtr GetParentDeviceByType(IntPtr device, string subsystem, string devtype) {
        return UdevDeviceGetParentWithSubsystemDevtype(device, subsystem, devtype);
    }

    /// <summary>
    /// Returns the device path relative to the sysfs root, not a /dev node; use GetDevnodeString
    /// for the node.
    /// </summary>
    public static unsafe NativeUtf8String GetDevPathString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetDevpath(device);
    }

    public static unsafe NativeUtf8String GetSubsystemString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetSubsystem(device);
    }

    /// <summary>
    /// Null when the device has no devtype, so callers must handle a null pointer.
    /// </summary>
    public static unsafe NativeUtf8String GetDevTypeString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetDevtype(device);
    }

    /// <summary>
    /// Returns the full sysfs path, the same form accepted by CreateDeviceFromSyspath.
    /// </summary>
    public static unsafe NativeUtf8String GetSyspathString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetSyspath(device);
    }

    /// <summary>
    /// Returns the last component of the syspath; for a partition named sda1 this is "sda1".
    /// </summary>
    public static unsafe NativeUtf8String GetSysnameString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetSysname(device);
    }

    /// <summary>
    /// Returns the trailing digits of the sysname: "sda1" yields "1", and a name with no trailing
    /// digits yields null.
    /// </summary>
    public static unsafe NativeUtf8String GetSysnumString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetSysnum(device);
    }

    /// <summary>
    /// Returns the /dev node path, or null for devices such as buses and interfaces that have no
    /// node.
    /// </summary>
    public static unsafe NativeUtf8String GetDevnodeString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetDevnode(device);
    }

    /// <summary>
    /// Nonzero once udev has finished processing the device, zero otherwise.
    /// </summary>
    public static int IsDeviceInitialized(IntPtr device) {
        return UdevDeviceGetIsInitialized(device);
    }

    /// <summary>
    /// Each entry name is one symlink path pointing to the device node; iterate it like any other
    /// list.
    /// </summary>
    public static IntPtr GetDevlinksEntry(IntPtr device) {
        return UdevDeviceGetDevlinksListEntry(device);
    }

    /// <summary>
    /// Each entry carries a property name and its value, read with GetEntryName and GetEntryValue.
    /// </summary>
    public static IntPtr GetPropertiesEntry(IntPtr device) {
        return UdevDeviceGetPropertiesListEntry(device);
    }

    public static IntPtr GetTagsEntry(IntPtr device) {
        return UdevDeviceGetTagsListEntry(device);
    }

    /// <summary>
    /// Returns null when the device has no such property.
    /// </summary>
    public static unsafe NativeUtf8String GetPropertyValue(IntPtr device, string key) {
        return (NativeUtf8String)UdevDeviceGetPropertyValue(device, key);
    }

    /// <summary>
    /// Null when no driver is bound to the device.
    /// </summary>
    public static unsafe NativeUtf8String GetDriverString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetDriver(device);
    }

    /// <summary>
    /// The device number is carried as a pointer-sized integer; devices without a node report zero.
    /// </summary>
    public static IntPtr GetDevnum(IntPtr device) {
        return UdevDeviceGetDevnum(device);
    }

    /// <summary>
    /// Set only on devices delivered by ReceiveDevice, with values such as "add", "remove" or
    /// "change"; enumerated devices return null.
    /// </summary>
    public static unsafe NativeUtf8String GetActionString(IntPtr device) {
        return (NativeUtf8String)UdevDeviceGetAction(device);
    }

    /// <summary>
    /// Reads a sysfs attribute file on demand; returns null if the attribute is missing or
    /// unreadable.
    /// </summary>
    public static unsafe NativeUtf8String GetSysattrValue(IntPtr device, string sysattr) {
        return (NativeUtf8String)UdevDeviceGetSysattrValue(device, sysattr);
    }

    /// <summary>
    /// Lists the names of the sysfs attributes available on the device.
    /// </summary>
    public static IntPtr GetSysattrEntry(IntPtr device) {
        return UdevDeviceGetSysattrListEntry(device);
    }

    /// <summary>
    /// Nonzero only on devices received from a monitor, where it gives the event's sequence number.
    /// </summary>
    public static IntPtr GetSeqnum(IntPtr device) {
        return UdevDeviceGetSeqnum(device);
    }

    public static IntPtr GetUsecSinceInitialized(IntPtr device) {
        return UdevDeviceGetUsecSinceInitialized(device);
    }

    /// <summary>
    /// Returns nonzero when the device carries the tag, and zero when it does not.
    /// </summary>
    public static int HasTag(IntPtr device, string tag) {
        return UdevDeviceHasTag(device, tag);
    }

    /// <summary>
    /// Typical loop: take a head from a Get...Entry call, read it, then replace it with the result
    /// of this call until that result is null.
    /// </summary>
    public static IntPtr GetNextListEntry(IntPtr entry) {
        return UdevListEntryGetNext(entry);
    }

    /// <summary>
    /// Searches forward from the given entry for a matching name and returns null if none is found.
    /// </summary>
    public static IntPtr GetListEntryByName(IntPtr entry, string name) {
        return UdevListEntryGetByName(entry, name);
    }

    public static unsafe NativeUtf8String GetEntryName(IntPtr entry) {
        return (NativeUtf8String)UdevListEntryGetName(entry);
    }

    /// <summary>
    /// Null for lists whose entries carry only a name, such as the enumerator's device list.
    /// </summary>
    public static unsafe NativeUtf8String GetEntryValue(IntPtr entry) {
        return (NativeUtf8String)UdevListEntryGetValue(entry);
    }

    /// <summary>
    /// Adds a monitor reference and returns the same handle; balance it with ReleaseMonitor.
    /// </summary>
    public static IntPtr RetainMonitor(IntPtr monitor) {
        return UdevMonitorRef(monitor);
    }

    /// <summary>
    /// Dropping the last reference closes the monitor's socket, so any descriptor from GetMonitorFd
    /// becomes invalid.
    /// </summary>
    public static void ReleaseMonitor(IntPtr monitor) {
        UdevMonitorUnref(monitor);
    }

    /// <summary>
    /// Returns the owning context without adding a reference.
    /// </summary>
    public static IntPtr GetMonitorContext(IntPtr monitor) {
        return UdevMonitorGetUdev(monitor);
    }

    /// <summary>
    /// The name picks the event source: "udev" for events after udev has processed them, "kernel"
    /// for raw kernel events.
    /// </summary>
    public static IntPtr CreateMonitorFromNetlink(IntPtr udev, string name) {
        return UdevMonitorNewFromNetlink(udev, name);
    }

    public static IntPtr CreateMonitorFromSocket(IntPtr udev, string socketPath) {
        return UdevMonitorNewFromSocket(udev, socketPath);
    }

    /// <summary>
    /// Binds the monitor's socket and installs the filters added so far, so call it after the
    /// AddFilter calls; later filter changes need UpdateFilter. Returns 0 on success or a negative
    /// error code.
    /// </summary>
    public static int EnableReceiving(IntPtr monitor) {
        return UdevMonitorEnableReceiving(monitor);
    }

    /// <summary>
    /// Size is in bytes; a larger buffer reduces lost events during bursts.
    /// </summary>
    public static int SetReceiveBufferSize(IntPtr monitor, int size) {
        return UdevMonitorSetReceiveBufferSize(monitor, size);
    }

    /// <summary>
    /// Poll or select on this descriptor; when it becomes readable, ReceiveDevice can return an
    /// event.
    /// </summary>
    public static int GetMonitorFd(IntPtr monitor) {
        return UdevMonitorGetFd(monitor);
    }

    /// <summary>
    /// Each non-null result is a new device reference that must be passed to ReleaseDevice; null
    /// means no event could be read.
    /// </summary>
    public static IntPtr ReceiveDevice(IntPtr monitor) {
        return UdevMonitorReceiveDevice(monitor);
    }

    /// <summary>
    /// A null devtype matches every devtype within the subsystem.
    /// </summary>
    public static int AddFilterSubsystemDevtype(IntPtr monitor, string subsystem, string devtype) {
        return UdevMonitorFilterAddMatchSubsystemDevtype(monitor, subsystem, devtype);
    }

    public static int AddFilterTag(IntPtr monitor, string tag) {
        return UdevMonitorFilterAddMatchTag(monitor, tag);
    }

    /// <summary>
    /// Reinstalls the current filter set on a monitor that is already receiving.
    /// </summary>
    public static int UpdateFilter(IntPtr monitor) {
        return UdevMonitorFilterUpdate(monitor);
    }

    /// <summary>
    /// Clears all installed filters so every event reaches the monitor.
    /// </summary>
    public static int RemoveFilter(IntPtr monitor) {
        return UdevMonitorFilterRemove(monitor);
    }

    /// <summary>
    /// Adds a queue reference and returns the same handle; balance it with ReleaseQueue.
    /// </summary>
    public static IntPtr RetainQueue(IntPtr queue) {
        return UdevQueueRef(queue);
    }

    public static void ReleaseQueue(IntPtr queue) {
        UdevQueueUnref(queue);
    }

    /// <summary>
    /// Returns the owning context without adding a reference.
    /// </summary>
    public static IntPtr GetQueueContext(IntPtr queue) {
        return UdevQueueGetUdev(queue);
    }

    /// <summary>
    /// Forwards to the same native function as GetQueueContext.
    /// </summary>
    public static IntPtr GetQueueContextAlt(IntPtr queue) {
        return UdevQueueGetUdevAlt(queue);
    }

    /// <summary>
    /// Nonzero when the udev daemon is running.
    /// </summary>
    public static int IsQueueUdevActive(IntPtr queue) {
        return UdevQueueGetUdevIsActive(queue);
    }

    /// <summary>
    /// Nonzero when no events are waiting to be processed.
    /// </summary>
    public static int IsQueueEmpty(IntPtr queue) {
        return UdevQueueGetQueueIsEmpty(queue);
    }

    /// <summary>
    /// Sequence numbers travel as pointer-sized integers; the result is nonzero once that event has
    /// been handled.
    /// </summary>
    public static int IsSeqnumFinished(IntPtr queue, IntPtr seqnum) {
        return UdevQueueGetSeqnumIsFinished(queue, seqnum);
    }

    /// <summary>
    /// Checks an inclusive range of sequence numbers, returning nonzero only when all of them are
    /// done.
    /// </summary>
    public static int IsSeqnumSequenceFinished(IntPtr queue, IntPtr start, IntPtr end) {
        return UdevQueueGetSeqnumSequenceIsFinished(queue, start, end);
    }

    /// <summary>
    /// Each entry describes one queued event; iterate with GetNextListEntry.
    /// </summary>
    public static IntPtr GetQueuedEntry(IntPtr queue) {
        return UdevQueueGetQueuedListEntry(queue);
    }

    public static IntPtr GetKernelSeqnum(IntPtr queue) {
        return UdevQueueGetKernelSeqnum(queue);
    }

    public static IntPtr GetUdevSeqnum(IntPtr queue) {
        return UdevQueueGetUdevSeqnum(queue);
    }

    /// <summary>
    /// Writes the string into the caller's buffer of the given byte length, turning unsafe
    /// characters into backslash-x hex escapes: "a b" becomes "a\x20b", which needs 7 bytes
    /// including the terminator. Returns 0 on success and a negative value when the buffer is too
    /// small or an argument is null.
    /// </summary>
    public static int EncodeString(string str, IntPtr buffer, IntPtr length) {
        return UdevUtilEncodeString(str, buffer, length);
    }
}
