/*
 * Exposes the native libudev C API to managed code through a single static class. Each private
 * extern binds one libudev.so.1 export by its entry-point name, and each public static method
 * passes its arguments straight to one of those externs and returns the native result unchanged.
 * Native objects (context, enumerator, device, monitor, queue and list entry) travel as raw IntPtr
 * handles, so callers own the reference counts and must pair every create or retain with the
 * matching release. Native C strings come back as NativeUtf8String through an explicit conversion
 * from the raw pointer. Integer status codes are returned for callers to check.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The class keeps no state of its own; all state lives in the native objects behind the handles.
/// The runtime loads the shared library on the first call into any extern. A missing library
/// therefore shows up then as DllNotFoundException, and a missing export as
/// EntryPointNotFoundException, not at program start.
/// </summary>
internal static class LibudevSo1
{
    /// <summary>
    /// The DllImport attributes below repeat this literal rather than referring to the constant.
    /// Editing the constant alone does not change which library the externs bind to.
    /// </summary>
    public const string LibraryName = "libudev.so.1";

    /// <summary>
    /// udev_ref increments the context's reference count and returns the same pointer. Each such
    /// call needs a later NativeReleaseContext, and the context is freed once the count drops to
    /// zero.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainContext(IntPtr udev);

    [DllImport("libudev.so.1", EntryPoint = "udev_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseContext(IntPtr udev);

    /// <summary>
    /// udev_new hands the caller a context holding one reference, or zero if it cannot be
    /// allocated. The CreateContext wrapper passes that zero through as is.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_new", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreateContext();

    /// <summary>
    /// Priorities use syslog levels, where a smaller number means a more severe message.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_get_log_priority", CharSet = CharSet.Unicode)]
    private static extern int NativeContextLogPriority(IntPtr udev);

    [DllImport("libudev.so.1", EntryPoint = "udev_set_log_priority", CharSet = CharSet.Unicode)]
    private static extern void NativeSetContextLogPriority(IntPtr udev, int priority);

    /// <summary>
    /// These exports return a const char* owned by the context. Declaring the return as void* keeps
    /// the marshaller from treating the buffer as a string it must free, so the raw address reaches
    /// NativeUtf8String untouched.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_get_sys_path", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeReadSysPath(IntPtr udev);

    [DllImport("libudev.so.1", EntryPoint = "udev_get_dev_path", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeReadDevPath(IntPtr udev);

    [DllImport("libudev.so.1", EntryPoint = "udev_get_run_path", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeReadRunPath(IntPtr udev);

    /// <summary>
    /// The userdata pointer is stored opaquely in the context. libudev does not interpret it, so
    /// the caller manages whatever it points to.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_get_userdata", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeReadUserData(IntPtr udev);

    [DllImport("libudev.so.1", EntryPoint = "udev_set_userdata", CharSet = CharSet.Unicode)]
    private static extern void NativeWriteUserData(IntPtr udev, IntPtr userdata);

    /// <summary>
    /// Enumerator references follow the same retain/release pairing as the context. Each retain
    /// must be balanced by NativeReleaseEnumerator.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainEnumerator(IntPtr enumerate);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseEnumerator(IntPtr enumerate);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeEnumeratorContext(IntPtr enumerate);

    /// <summary>
    /// Returns a new enumerator owned by the caller, or zero on failure. Filters are added next,
    /// then a scan fills its result list.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_new", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreateEnumerator(IntPtr udev);

    /// <summary>
    /// Each match call stores a filter in the enumerator and returns 0 on success or a negative
    /// errno value. A filter takes effect only at the next scan. Strings marked LPStr are
    /// marshalled on Unix as null-terminated UTF-8 buffers that exist only for the duration of the
    /// call.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_subsystem", CharSet = CharSet.Unicode)]
    private static extern int NativeAddSubsystemMatch(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string subsystem);

    /// <summary>
    /// Devices in the named subsystem are dropped from later scan results.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_nomatch_subsystem", CharSet = CharSet.Unicode)]
    private static extern int NativeAddSubsystemExclusion(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string subsystem);

    /// <summary>
    /// A null value asks only that the device has the attribute, without comparing its contents.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_sysattr", CharSet = CharSet.Unicode)]
    private static extern int NativeAddAttributeMatch(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysattr, [MarshalAs(UnmanagedType.LPStr)] string value);

    /// <summary>
    /// This is the inverse of the attribute match: devices whose attribute matches are excluded.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_nomatch_sysattr", CharSet = CharSet.Unicode)]
    private static extern int NativeAddAttributeExclusion(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysattr, [MarshalAs(UnmanagedType.LPStr)] string value);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_property", CharSet = CharSet.Unicode)]
    private static extern int NativeAddPropertyMatch(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string property, [MarshalAs(UnmanagedType.LPStr)] string value);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_tag", CharSet = CharSet.Unicode)]
    private static extern int NativeAddTagMatch(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string tag);

    /// <summary>
    /// parent is a device handle. The scan is limited to that device and the devices below it in
    /// the sysfs tree.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_parent", CharSet = CharSet.Unicode)]
    private static extern int NativeAddParentMatch(IntPtr enumerate, IntPtr parent);

    /// <summary>
    /// This restricts results to devices that the udev daemon has already processed.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_is_initialized", CharSet = CharSet.Unicode)]
    private static extern int NativeAddMatchIsInitialized(IntPtr enumerate);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_sysname", CharSet = CharSet.Unicode)]
    private static extern int NativeAddSysnameMatch(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysname);

    /// <summary>
    /// udev_enumerate_add_syspath inserts the given device directly into the result list instead of
    /// adding a filter, despite the wrapper name AddSyspathMatch.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_syspath", CharSet = CharSet.Unicode)]
    private static extern int NativeAddSyspathMatch(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string syspath);

    /// <summary>
    /// Both scans fill the enumerator's internal list, which is read through
    /// NativeEnumerateListEntry. The subsystem scan lists subsystems rather than devices.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_scan_devices", CharSet = CharSet.Unicode)]
    private static extern int NativeScanDevices(IntPtr enumerate);

    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_scan_subsystems", CharSet = CharSet.Unicode)]
    private static extern int NativeScanSubsystems(IntPtr enumerate);

    /// <summary>
    /// Returns the head of the result list, or zero when it is empty. Entries belong to the
    /// enumerator and stay valid only while it is alive. Each entry's name is a syspath that can be
    /// opened with DeviceFromSyspath.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_enumerate_get_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeEnumerateListEntry(IntPtr enumerate);

    /// <summary>
    /// Device handles are reference counted like the context, so every retain needs a matching
    /// NativeReleaseDevice.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainDevice(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseDevice(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceContext(IntPtr device);

    /// <summary>
    /// Each udev_device_new_* call returns a new reference that the caller must release, or zero
    /// when no matching device exists.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_syspath", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceFromSyspath(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string syspath);

    /// <summary>
    /// type selects the device class, 'c' for character or 'b' for block. devnum carries the dev_t
    /// value in an IntPtr, which is 64 bits wide on 64-bit platforms.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_devnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceFromDevnum(IntPtr udev, char type, IntPtr devnum);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_subsystem_sysname", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceFromSubsystemSysname(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string sysname);

    /// <summary>
    /// Builds a device from the udev variables in the current process environment, as set for a
    /// program started by a udev rule.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_environment", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceFromEnvironment(IntPtr udev);

    /// <summary>
    /// The parent returned is owned by the child device and freed with it. Releasing it without
    /// first retaining it drops a reference the caller never held.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_parent", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeParentDevice(IntPtr device);

    /// <summary>
    /// Walks up the parents to the first one in the given subsystem, with the same ownership rule
    /// as NativeParentDevice. A null devtype accepts any device type within that subsystem.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_parent_with_subsystem_devtype", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeParentDeviceBySubsystem(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string devtype);

    /// <summary>
    /// Each string getter returns a pointer owned by the device, valid while the device lives. It
    /// may be zero when the value does not exist, for example the device type or node of many
    /// devices.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devpath", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDevicePath(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_subsystem", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSubsystem(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devtype", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceType(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_syspath", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSysPath(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysname", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSysName(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysnum", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSysNum(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devnode", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceNode(IntPtr device);

    /// <summary>
    /// Returns 1 when udev has processed the device and 0 otherwise. The wrapper passes the raw int
    /// through.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_is_initialized", CharSet = CharSet.Unicode)]
    private static extern int NativeIsDeviceInitialized(IntPtr device);

    /// <summary>
    /// These three lists belong to the device and are walked with NativeNextListEntry. Device links
    /// and tags yield names only, while properties pair each key with a value.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devlinks_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceLinksEntry(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_properties_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDevicePropertiesEntry(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_tags_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceTagsEntry(IntPtr device);

    /// <summary>
    /// Looks up one property by key and returns zero when the key is absent.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_property_value", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDevicePropertyValue(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string key);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_driver", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceDriver(IntPtr device);

    /// <summary>
    /// dev_t comes back in an IntPtr and is zero for devices that have no device node.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_devnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceNumber(IntPtr device);

    /// <summary>
    /// The action is set only on devices received from a monitor. Devices opened any other way
    /// return zero here.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_action", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceAction(IntPtr device);

    /// <summary>
    /// Reads the named sysfs attribute file of the device. The returned string stays owned by the
    /// device.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysattr_value", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeDeviceSysattrValue(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string sysattr);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysattr_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceSysattrEntry(IntPtr device);

    /// <summary>
    /// The sequence number is set for devices received from a monitor and is zero otherwise. It is
    /// the value that NativeIsSeqnumFinished checks.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceSequenceNumber(IntPtr device);

    [DllImport("libudev.so.1", EntryPoint = "udev_device_get_usec_since_initialized", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeDeviceUsecSinceInitialized(IntPtr device);

    /// <summary>
    /// Returns nonzero when the device carries the tag. Callers must test the int themselves, since
    /// no conversion to bool happens here.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_device_has_tag", CharSet = CharSet.Unicode)]
    private static extern int NativeDeviceHasTag(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string tag);

    /// <summary>
    /// Returns the next entry, or zero after the last one. A walk therefore starts at a list head
    /// and loops until this yields zero.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_next", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeNextListEntry(IntPtr entry);

    /// <summary>
    /// Searches the list that contains entry for a matching name and returns zero when nothing
    /// matches.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_by_name", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeListEntryByName(IntPtr entry, [MarshalAs(UnmanagedType.LPStr)] string name);

    /// <summary>
    /// What name and value hold depends on the list: a syspath for enumerator results, key and
    /// value for properties. Both pointers are owned by the list's parent object.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_name", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeListEntryName(IntPtr entry);

    [DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_value", CharSet = CharSet.Unicode)]
    private static extern unsafe void* NativeListEntryValue(IntPtr entry);

    /// <summary>
    /// Monitor handles are reference counted. Releasing the last reference also closes the
    /// monitor's socket.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainMonitor(IntPtr monitor);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseMonitor(IntPtr monitor);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeMonitorContext(IntPtr monitor);

    /// <summary>
    /// name selects the event source: "udev" delivers events after udev rule processing, "kernel"
    /// delivers raw kernel uevents. Returns zero on failure.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_new_from_netlink", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreateNetlinkMonitor(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string name);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_new_from_socket", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeCreateSocketMonitor(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string socketPath);

    /// <summary>
    /// Binds the monitor socket and installs the filters added so far. Filters added before this
    /// call therefore need no separate update.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_enable_receiving", CharSet = CharSet.Unicode)]
    private static extern int NativeEnableMonitorReceiving(IntPtr monitor);

    /// <summary>
    /// size is a byte count for the socket receive buffer. The return follows the 0 or negative
    /// convention.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_set_receive_buffer_size", CharSet = CharSet.Unicode)]
    private static extern int NativeSetMonitorBufferSize(IntPtr monitor, int size);

    /// <summary>
    /// The descriptor stays owned by the monitor. It is meant for poll or select to learn when
    /// NativeReceiveDevice has data, and must not be closed by the caller.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_get_fd", CharSet = CharSet.Unicode)]
    private static extern int NativeMonitorFileDescriptor(IntPtr monitor);

    /// <summary>
    /// Returns a new device reference the caller must release. Returns zero when no event is ready
    /// or receiving fails.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_receive_device", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeReceiveDevice(IntPtr monitor);

    /// <summary>
    /// A null devtype matches every device type in the subsystem.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_add_match_subsystem_devtype", CharSet = CharSet.Unicode)]
    private static extern int NativeAddMonitorSubsystemFilter(IntPtr monitor, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string devtype);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_add_match_tag", CharSet = CharSet.Unicode)]
    private static extern int NativeAddMonitorTagFilter(IntPtr monitor, [MarshalAs(UnmanagedType.LPStr)] string tag);

    /// <summary>
    /// Filters added after receiving is enabled only reach the socket through this update.
    /// NativeRemoveMonitorFilter clears them so that every event passes.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_update", CharSet = CharSet.Unicode)]
    private static extern int NativeUpdateMonitorFilter(IntPtr monitor);

    [DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_remove", CharSet = CharSet.Unicode)]
    private static extern int NativeRemoveMonitorFilter(IntPtr monitor);

    /// <summary>
    /// Queue handles follow the same retain/release pairing as the other native objects.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_queue_ref", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeRetainQueue(IntPtr queue);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_unref", CharSet = CharSet.Unicode)]
    private static extern void NativeReleaseQueue(IntPtr queue);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeQueueContext(IntPtr queue);

    /// <summary>
    /// Binds the same udev_queue_get_udev export as NativeQueueContext, so both wrappers return the
    /// same context pointer.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_udev", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeQueueContextCopy(IntPtr queue);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_udev_is_active", CharSet = CharSet.Unicode)]
    private static extern int NativeIsQueueUdevActive(IntPtr queue);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_queue_is_empty", CharSet = CharSet.Unicode)]
    private static extern int NativeIsQueueEmpty(IntPtr queue);

    /// <summary>
    /// Returns nonzero once udev has finished processing the event with the given sequence number.
    /// The sequence number is passed as an IntPtr.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_seqnum_is_finished", CharSet = CharSet.Unicode)]
    private static extern int NativeIsSeqnumFinished(IntPtr queue, IntPtr seqnum);

    /// <summary>
    /// Checks every sequence number from start to end. For example, start 10 and end 12 covers
    /// events 10, 11 and 12.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_seqnum_sequence_is_finished", CharSet = CharSet.Unicode)]
    private static extern int NativeIsSeqnumSequenceFinished(IntPtr queue, IntPtr start, IntPtr end);

    /// <summary>
    /// The head of the list of queued events, walked with NativeNextListEntry until it returns
    /// zero.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_queued_list_entry", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeQueuedListEntry(IntPtr queue);

    /// <summary>
    /// The two sequence numbers can be compared: once the kernel number equals the udev number,
    /// udev has caught up with every event sent by the kernel.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_kernel_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeKernelSeqnum(IntPtr queue);

    [DllImport("libudev.so.1", EntryPoint = "udev_queue_get_udev_seqnum", CharSet = CharSet.Unicode)]
    private static extern IntPtr NativeUdevSeqnum(IntPtr queue);

    /// <summary>
    /// Writes an encoded copy of str into a buffer the caller allocates, of length bytes, with
    /// length in a pointer-sized IntPtr. The result is 0 on success or negative on failure, such as
    /// when the buffer is too small.
    /// </summary>
    [DllImport("libudev.so.1", EntryPoint = "udev_util_encode_string", CharSet = CharSet.Unicode)]
    private static extern int NativeEncodeString([MarshalAs(UnmanagedType.LPStr)] string str, IntPtr buffer, IntPtr length);

    /// <summary>
    /// Returns the same handle it was given. The caller now owns one more reference.
    /// </summary>
    public static IntPtr RetainContext(IntPtr udev)
    {
        return NativeRetainContext(udev);
    }

    public static void ReleaseContext(IntPtr udev)
    {
        NativeReleaseContext(udev);
    }

    /// <summary>
    /// The caller owns the returned context and must end its use with ReleaseContext once all
    /// enumerators, devices, monitors and queues made from it are done.
    /// </summary>
    public static IntPtr CreateContext()
    {
        return NativeCreateContext();
    }

    public static int ContextLogPriority(IntPtr udev)
    {
        return NativeContextLogPriority(udev);
    }

    public static void SetContextLogPriority(IntPtr udev, int priority)
    {
        NativeSetContextLogPriority(udev, priority);
    }

    /// <summary>
    /// The conversion receives only the raw address. The characters stay in memory owned by the
    /// context.
    /// </summary>
    public static unsafe NativeUtf8String ReadSysPath(IntPtr udev)
    {
        return (NativeUtf8String)NativeReadSysPath(udev);
    }

    public static unsafe NativeUtf8String ReadDevPath(IntPtr udev)
    {
        return (NativeUtf8String)NativeReadDevPath(udev);
    }

    public static unsafe NativeUtf8String ReadRunPath(IntPtr udev)
    {
        return (NativeUtf8String)NativeReadRunPath(udev);
    }

    public static IntPtr ReadUserData(IntPtr udev)
    {
        return NativeReadUserData(udev);
    }

    public static void WriteUserData(IntPtr udev, IntPtr userdata)
    {
        NativeWriteUserData(udev, userdata);
    }

    public static IntPtr RetainEnumerator(IntPtr enumerate)
    {
        return NativeRetainEnumerator(enumerate);
    }

    public static void ReleaseEnumerator(IntPtr enumerate)
    {
        NativeReleaseEnumerator(enumerate);
    }

    public static IntPtr EnumeratorContext(IntPtr enumerate)
    {
        return NativeEnumeratorContext(enumerate);
    }

    /// <summary>
    /// Typical use: CreateEnumerator, then Add*Match calls, then ScanDevices, then
    /// EnumerateListEntry, and finally ReleaseEnumerator after the last entry has been read.
    /// </summary>
    public static IntPtr CreateEnumerator(IntPtr udev)
    {
        return NativeCreateEnumerator(udev);
    }

    /// <summary>
    /// A negative return means the filter was not stored, so a later scan would run without it.
    /// </summary>
    public static int AddSubsystemMatch(IntPtr enumerate, string subsystem)
    {
        return NativeAddSubsystemMatch(enumerate, subsystem);
    }

    public static int AddSubsystemExclusion(IntPtr enumerate, string subsystem)
    {
        return NativeAddSubsystemExclusion(enumerate, subsystem);
    }

    public static int AddAttributeMatch(IntPtr enumerate, string sysattr, string value)
    {
        return NativeAddAttributeMatch(enumerate, sysattr, value);
    }

    public static int AddAttributeExclusion(IntPtr enumerate, string sysattr, string value)
    {
        return NativeAddAttributeExclusion(enumerate, sysattr, value);
    }

    public static int AddPropertyMatch(IntPtr enumerate, string property, string value)
    {
        return NativeAddPropertyMatch(enumerate, property, value);
    }

    public static int AddTagMatch(IntPtr enumerate, string tag)
    {
        return NativeAddTagMatch(enumerate, tag);
    }

    public static int AddParentMatch(IntPtr enumerate, IntPtr parent)
    {
        return NativeAddParentMatch(enumerate, parent);
    }

    public static int AddMatchIsInitialized(IntPtr enumerate)
    {
        return NativeAddMatchIsInitialized(enumerate);
    }

    public static int AddSysnameMatch(IntPtr enumerate, string sysname)
    {
        return NativeAddSysnameMatch(enumerate, sysname);
    }

    public static int AddSyspathMatch(IntPtr enumerate, string syspath)
    {
        return NativeAddSyspathMatch(enumerate, syspath);
    }

    /// <summary>
    /// Returns 0 or a negative errno value. EnumerateListEntry shows results only after this has
    /// run.
    /// </summary>
    public static int ScanDevices(IntPtr enumerate)
    {
        return NativeScanDevices(enumerate);
    }

    public static int ScanSubsystems(IntPtr enumerate)
    {
        return NativeScanSubsystems(enumerate);
    }

    /// <summary>
    /// The list head is read from the last scan, so call it after ScanDevices or ScanSubsystems.
    /// </summary>
    public static IntPtr EnumerateListEntry(IntPtr enumerate)
    {
        return NativeEnumerateListEntry(enumerate);
    }

    public static IntPtr RetainDevice(IntPtr device)
    {
        return NativeRetainDevice(device);
    }

    public static void ReleaseDevice(IntPtr device)
    {
        NativeReleaseDevice(device);
    }

    public static IntPtr DeviceContext(IntPtr device)
    {
        return NativeDeviceContext(device);
    }

    /// <summary>
    /// Returns zero when no device exists at syspath. Otherwise the new handle must be passed to
    /// ReleaseDevice when done.
    /// </summary>
    public static IntPtr DeviceFromSyspath(IntPtr udev, string syspath)
    {
        return NativeDeviceFromSyspath(udev, syspath);
    }

    public static IntPtr DeviceFromDevnum(IntPtr udev, char type, IntPtr devnum)
    {
        return NativeDeviceFromDevnum(udev, type, devnum);
    }

    public static IntPtr DeviceFromSubsystemSysname(IntPtr udev, string subsystem, string sysname)
    {
        return NativeDeviceFromSubsystemSysname(udev, subsystem, sysname);
    }

    public static IntPtr DeviceFromEnvironment(IntPtr udev)
    {
        return NativeDeviceFromEnvironment(udev);
    }

    /// <summary>
    /// The handle returned belongs to the child. Call RetainDevice on it first if it must outlive
    /// the child.
    /// </summary>
    public static IntPtr ParentDevice(IntPtr device)
    {
        return NativeParentDevice(device);
    }

    public static IntPtr ParentDeviceBySubsystem(IntPtr device, string subsystem, string devtype)
    {
        return NativeParentDeviceBySubsystem(device, subsystem, devtype);
    }

    /// <summary>
    /// Like every string wrapper here, the result points into the device, so it must not be used
    /// after the last ReleaseDevice on that handle.
    /// </summary>
    public static unsafe NativeUtf8String DevicePath(IntPtr device)
    {
        return (NativeUtf8String)NativeDevicePath(device);
    }

    public static unsafe NativeUtf8String DeviceSubsystem(IntPtr device)
    {
        return (NativeUtf8String)NativeDeviceSubsystem(device);
    }

    public static unsafe NativeUtf8String DeviceType(IntPtr device)
    {
        return (NativeUtf8String)NativeDeviceType(device);
    }

    public static unsafe NativeUtf8String DeviceSysPath(IntPtr device)
    {
        return (NativeUtf8String)NativeDeviceSysPath(device);
    }

    public static unsafe NativeUtf8String DeviceSysName(IntPtr device)
    {
        return (NativeUtf8String)NativeDeviceSysName(device);
    }

    public static unsafe NativeUtf8String DeviceSysNum(IntPtr device)
    {
        return (NativeUtf8String)NativeDeviceSysNum(device);
    }

    public static unsafe NativeUtf8String DeviceNode(IntPtr device)
    {
        return (NativeUtf8String)NativeDeviceNode(device);
    }

    public static int IsDeviceInitialized(IntPtr device)
    {
        return NativeIsDeviceInitialized(device);
    }

    public static IntPtr DeviceLinksEntry(IntPtr device)
    {
        return NativeDeviceLinksEntry(device);
    }

    public static IntPtr DevicePropertiesEntry(IntPtr device)
    {
        return NativeDevicePropertiesEntry(device);
    }

    public static IntPtr DeviceTagsEntry(IntPtr device)
    {
        return NativeDeviceTagsEntry(device);
    }

    /// <summary>
    /// A missing key produces a NativeUtf8String built from a zero pointer.
    /// </summary>
    public static unsafe NativeUtf8String DevicePropertyValue(IntPtr device, string key)
    {
        return (NativeUtf8String)NativeDevicePropertyValue(device, key);
    }

    public static unsafe NativeUtf8String DeviceDriver(IntPtr device)
    {
        return (NativeUtf8String)NativeDeviceDriver(device);
    }

    public static IntPtr DeviceNumber(IntPtr device)
    {
        return NativeDeviceNumber(device);
    }

    public static unsafe NativeUtf8String DeviceAction(IntPtr device)
    {
        return (NativeUtf8String)NativeDeviceAction(device);
    }

    public static unsafe NativeUtf8String DeviceSysattrValue(IntPtr device, string sysattr)
    {
        return (NativeUtf8String)NativeDeviceSysattrValue(device, sysattr);
    }

    public static IntPtr DeviceSysattrEntry(IntPtr device)
    {
        return NativeDeviceSysattrEntry(device);
    }

    public static IntPtr DeviceSequenceNumber(IntPtr device)
    {
        return NativeDeviceSequenceNumber(device);
    }

    public static IntPtr DeviceUsecSinceInitialized(IntPtr device)
    {
        return NativeDeviceUsecSinceInitialized(device);
    }

    public static int DeviceHasTag(IntPtr device, string tag)
    {
        return NativeDeviceHasTag(device, tag);
    }

    /// <summary>
    /// Passing the result back in on each step walks the list until zero is returned.
    /// </summary>
    public static IntPtr NextListEntry(IntPtr entry)
    {
        return NativeNextListEntry(entry);
    }

    public static IntPtr ListEntryByName(IntPtr entry, string name)
    {
        return NativeListEntryByName(entry, name);
    }

    public static unsafe NativeUtf8String ListEntryName(IntPtr entry)
    {
        return (NativeUtf8String)NativeListEntryName(entry);
    }

    public static unsafe NativeUtf8String ListEntryValue(IntPtr entry)
    {
        return (NativeUtf8String)NativeListEntryValue(entry);
    }

    public static IntPtr RetainMonitor(IntPtr monitor)
    {
        return NativeRetainMonitor(monitor);
    }

    public static void ReleaseMonitor(IntPtr monitor)
    {
        NativeReleaseMonitor(monitor);
    }

    public static IntPtr MonitorContext(IntPtr monitor)
    {
        return NativeMonitorContext(monitor);
    }

    /// <summary>
    /// Typical use: CreateNetlinkMonitor, then Add*Filter, then EnableMonitorReceiving, then a loop
    /// that waits on MonitorFileDescriptor and calls ReceiveDevice.
    /// </summary>
    public static IntPtr CreateNetlinkMonitor(IntPtr udev, string name)
    {
        return NativeCreateNetlinkMonitor(udev, name);
    }

    public static IntPtr CreateSocketMonitor(IntPtr udev, string socketPath)
    {
        return NativeCreateSocketMonitor(udev, socketPath);
    }

    public static int EnableMonitorReceiving(IntPtr monitor)
    {
        return NativeEnableMonitorReceiving(monitor);
    }

    public static int SetMonitorBufferSize(IntPtr monitor, int size)
    {
        return NativeSetMonitorBufferSize(monitor, size);
    }

    public static int MonitorFileDescriptor(IntPtr monitor)
    {
        return NativeMonitorFileDescriptor(monitor);
    }

    /// <summary>
    /// Every nonzero handle returned needs ReleaseDevice. A zero return simply means no event was
    /// read this time.
    /// </summary>
    public static IntPtr ReceiveDevice(IntPtr monitor)
    {
        return NativeReceiveDevice(monitor);
    }

    public static int AddMonitorSubsystemFilter(IntPtr monitor, string subsystem, string devtype)
    {
        return NativeAddMonitorSubsystemFilter(monitor, subsystem, devtype);
    }

    public static int AddMonitorTagFilter(IntPtr monitor, string tag)
    {
        return NativeAddMonitorTagFilter(monitor, tag);
    }

    /// <summary>
    /// Only needed for filters added after EnableMonitorReceiving.
    /// </summary>
    public static int UpdateMonitorFilter(IntPtr monitor)
    {
        return NativeUpdateMonitorFilter(monitor);
    }

    public static int RemoveMonitorFilter(IntPtr monitor)
    {
        return NativeRemoveMonitorFilter(monitor);
    }

    public static IntPtr RetainQueue(IntPtr queue)
    {
        return NativeRetainQueue(queue);
    }

    public static void ReleaseQueue(IntPtr queue)
    {
        NativeReleaseQueue(queue);
    }

    public static IntPtr QueueContext(IntPtr queue)
    {
        return NativeQueueContext(queue);
    }

    /// <summary>
    /// Gives the same result as QueueContext, since both call the same native export.
    /// </summary>
    public static IntPtr QueueContextCopy(IntPtr queue)
    {
        return NativeQueueContextCopy(queue);
    }

    public static int IsQueueUdevActive(IntPtr queue)
    {
        return NativeIsQueueUdevActive(queue);
    }

    public static int IsQueueEmpty(IntPtr queue)
    {
        return NativeIsQueueEmpty(queue);
    }

    /// <summary>
    /// seqnum typically comes from DeviceSequenceNumber of a device received by a monitor.
    /// </summary>
    public static int IsSeqnumFinished(IntPtr queue, IntPtr seqnum)
    {
        return NativeIsSeqnumFinished(queue, seqnum);
    }

    public static int IsSeqnumSequenceFinished(IntPtr queue, IntPtr start, IntPtr end)
    {
        return NativeIsSeqnumSequenceFinished(queue, start, end);
    }

    public static IntPtr QueuedListEntry(IntPtr queue)
    {
        return NativeQueuedListEntry(queue);
    }

    public static IntPtr KernelSeqnum(IntPtr queue)
    {
        return NativeKernelSeqnum(queue);
    }

    public static IntPtr UdevSeqnum(IntPtr queue)
    {
        return NativeUdevSeqnum(queue);
    }

    /// <summary>
    /// buffer must point to at least length writable bytes. A negative return means the buffer
    /// contents cannot be relied on.
    /// </summary>
    public static int EncodeString(string str, IntPtr buffer, IntPtr length)
    {
        return NativeEncodeString(str, buffer, length);
    }
}
