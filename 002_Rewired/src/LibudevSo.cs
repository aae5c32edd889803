/*
 * Exposes libudev to managed code as one static class of private extern imports, each paired with
 * a public wrapper that passes its arguments through unchanged. Handles travel as plain IntPtr
 * values. A context from CreateContext feeds CreateEnumerator, the DeviceFrom* calls, the two
 * monitor constructors and QueueContextCopy, and each of those handles can report its context
 * back. Native string results come back as raw pointers and leave only through an explicit
 * conversion to NativeUtf8String. Integer and pointer results are returned exactly as the library
 * produced them. Nothing is cached or tracked on the managed side, so every lifetime and ordering
 * rule falls on the caller.
 */
using System;
using System.Runtime.InteropServices;
/// <summary>
/// Thin P/Invoke layer over libudev. Every handle (udev, enumerate, device, monitor, queue) is
/// reference counted by the library. Each handle returned from a *_new, *_new_from_* or *_ref call,
/// or from ReceiveDevice, must be balanced by one matching Unref. List entries and
/// parents obtained from a handle are owned by that handle and carry no reference of their own.
/// </summary>
internal static class LibudevSo {
    /// <summary>
    /// The unversioned name is given to the runtime's native library loader on the first call into
    /// any import below. If it cannot be resolved, that first call throws DllNotFoundException.
    /// Loading this class does not fail on its own.
    /// </summary>
    public const string LibraryName = "libudev.so";
    /// <summary>
    /// Every import names its exact C symbol in EntryPoint, uses the Cdecl convention that libudev
    /// exports, and stays private so callers reach it only through the wrappers further down.
    /// String parameters carry an explicit LPStr attribute, which overrides CharSet.Unicode for
    /// that parameter. The marshaller passes a temporary null-terminated narrow copy that is freed
    /// after the call returns.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_ref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_ref(IntPtr udev);
    [DllImport(LibraryName, EntryPoint = "udev_unref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern void udev_unref(IntPtr udev);
    /// <summary>
    /// udev_new yields a null pointer when the context cannot be created, and that surfaces here as
    /// IntPtr.Zero.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_new", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_new();
    [DllImport(LibraryName, EntryPoint = "udev_get_log_priority", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_get_log_priority(IntPtr udev);
    [DllImport(LibraryName, EntryPoint = "udev_set_log_priority", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern void udev_set_log_priority(IntPtr udev, int priority);
    /// <summary>
    /// String getters are declared as void* rather than string. A string return type would make the
    /// interop marshaller take ownership of the native buffer and free it, but these buffers belong
    /// to libudev. The wrappers convert the raw pointer explicitly instead.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_get_sys_path", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_get_sys_path(IntPtr udev);
    [DllImport(LibraryName, EntryPoint = "udev_get_dev_path", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_get_dev_path(IntPtr udev);
    [DllImport(LibraryName, EntryPoint = "udev_get_run_path", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_get_run_path(IntPtr udev);
    /// <summary>
    /// The userdata slot is an opaque pointer that libudev stores and hands back without ever
    /// reading it. Whatever it points at must stay valid for as long as anyone reads it back.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_get_userdata", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_get_userdata(IntPtr udev);
    [DllImport(LibraryName, EntryPoint = "udev_set_userdata", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern void udev_set_userdata(IntPtr udev, IntPtr userdata);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_ref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_enumerate_ref(IntPtr enumerate);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_unref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern void udev_enumerate_unref(IntPtr enumerate);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_get_udev", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_enumerate_get_udev(IntPtr enumerate);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_new", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_enumerate_new(IntPtr udev);
    /// <summary>
    /// The add_match and add_nomatch calls only record criteria on the enumerate handle. No device
    /// is examined until ScanDevices or ScanSubsystems runs. Each returns zero on success or a
    /// negative errno.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_match_subsystem", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_match_subsystem(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string subsystem);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_nomatch_subsystem", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_nomatch_subsystem(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string subsystem);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_match_sysattr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_match_sysattr(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysattr, [MarshalAs(UnmanagedType.LPStr)] string value);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_nomatch_sysattr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_nomatch_sysattr(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysattr, [MarshalAs(UnmanagedType.LPStr)] string value);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_match_property", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_match_property(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string property, [MarshalAs(UnmanagedType.LPStr)] string value);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_match_tag", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_match_tag(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string tag);
    /// <summary>
    /// The parent argument is a device handle, and it restricts results to that device and the
    /// devices below it in the sysfs tree.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_match_parent", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_match_parent(IntPtr enumerate, IntPtr parent);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_match_is_initialized", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_match_is_initialized(IntPtr enumerate);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_match_sysname", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_match_sysname(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string sysname);
    /// <summary>
    /// Unlike the calls above, add_syspath records no filter. It inserts the given sysfs path
    /// directly into the enumerator's result list.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_add_syspath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_add_syspath(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] string syspath);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_scan_devices", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_scan_devices(IntPtr enumerate);
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_scan_subsystems", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_enumerate_scan_subsystems(IntPtr enumerate);
    /// <summary>
    /// The result is the head of a singly linked list that is walked with udev_list_entry_get_next.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_enumerate_get_list_entry", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_enumerate_get_list_entry(IntPtr enumerate);
    [DllImport(LibraryName, EntryPoint = "udev_device_ref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_ref(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_unref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern void udev_device_unref(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_udev", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_udev(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_new_from_syspath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_new_from_syspath(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string syspath);
    /// <summary>
    /// devnum is the combined major/minor device number, passed through at pointer width.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_device_new_from_devnum", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_new_from_devnum(IntPtr udev, char type, IntPtr devnum);
    [DllImport(LibraryName, EntryPoint = "udev_device_new_from_subsystem_sysname", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_new_from_subsystem_sysname(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string sysname);
    [DllImport(LibraryName, EntryPoint = "udev_device_new_from_environment", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_new_from_environment(IntPtr udev);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_parent", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_parent(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_parent_with_subsystem_devtype", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_parent_with_subsystem_devtype(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string devtype);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_devpath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_devpath(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_subsystem", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_subsystem(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_devtype", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_devtype(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_syspath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_syspath(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_sysname", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_sysname(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_sysnum", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_sysnum(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_devnode", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_devnode(IntPtr device);
    /// <summary>
    /// The return value is 1 once udev has processed the device and 0 before that.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_device_get_is_initialized", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_device_get_is_initialized(IntPtr device);
    /// <summary>
    /// These three getters return list heads owned by the device handle. They are walked with the
    /// same list_entry functions used for enumeration results.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_device_get_devlinks_list_entry", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_devlinks_list_entry(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_properties_list_entry", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_properties_list_entry(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_tags_list_entry", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_tags_list_entry(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_property_value", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_property_value(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string key);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_driver", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_driver(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_devnum", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_devnum(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_action", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_action(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_sysattr_value", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_device_get_sysattr_value(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string sysattr);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_sysattr_list_entry", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_sysattr_list_entry(IntPtr device);
    /// <summary>
    /// The sequence number is the kernel event number, and it is 0 for a device that did not arrive
    /// through a monitor.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_device_get_seqnum", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_seqnum(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_get_usec_since_initialized", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_device_get_usec_since_initialized(IntPtr device);
    [DllImport(LibraryName, EntryPoint = "udev_device_has_tag", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_device_has_tag(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] string tag);
    /// <summary>
    /// The list_entry functions only navigate and read entries. None of them adds a reference or
    /// allocates anything the caller must free.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_list_entry_get_next", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_list_entry_get_next(IntPtr entry);
    [DllImport(LibraryName, EntryPoint = "udev_list_entry_get_by_name", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_list_entry_get_by_name(IntPtr entry, [MarshalAs(UnmanagedType.LPStr)] string name);
    [DllImport(LibraryName, EntryPoint = "udev_list_entry_get_name", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_list_entry_get_name(IntPtr entry);
    [DllImport(LibraryName, EntryPoint = "udev_list_entry_get_value", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void* udev_list_entry_get_value(IntPtr entry);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_ref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_monitor_ref(IntPtr monitor);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_unref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern void udev_monitor_unref(IntPtr monitor);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_get_udev", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_monitor_get_udev(IntPtr monitor);
    /// <summary>
    /// The name selects the event source: "udev" gives events after udev has processed its rules,
    /// and "kernel" gives the raw kernel uevents.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_monitor_new_from_netlink", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_monitor_new_from_netlink(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string name);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_new_from_socket", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_monitor_new_from_socket(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] string socketPath);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_enable_receiving", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_monitor_enable_receiving(IntPtr monitor);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_set_receive_buffer_size", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_monitor_set_receive_buffer_size(IntPtr monitor, int size);
    /// <summary>
    /// The descriptor belongs to the monitor and is closed when the monitor is freed. Callers may
    /// poll it but must not close it.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_monitor_get_fd", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_monitor_get_fd(IntPtr monitor);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_receive_device", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_monitor_receive_device(IntPtr monitor);
    /// <summary>
    /// devtype may be null, which matches every devtype within the subsystem.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_monitor_filter_add_match_subsystem_devtype", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_monitor_filter_add_match_subsystem_devtype(IntPtr monitor, [MarshalAs(UnmanagedType.LPStr)] string subsystem, [MarshalAs(UnmanagedType.LPStr)] string devtype);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_filter_add_match_tag", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_monitor_filter_add_match_tag(IntPtr monitor, [MarshalAs(UnmanagedType.LPStr)] string tag);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_filter_update", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_monitor_filter_update(IntPtr monitor);
    [DllImport(LibraryName, EntryPoint = "udev_monitor_filter_remove", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_monitor_filter_remove(IntPtr monitor);
    [DllImport(LibraryName, EntryPoint = "udev_queue_ref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_queue_ref(IntPtr queue);
    [DllImport(LibraryName, EntryPoint = "udev_queue_unref", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern void udev_queue_unref(IntPtr queue);
    [DllImport(LibraryName, EntryPoint = "udev_queue_get_udev", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_queue_get_udev(IntPtr queue);
    /// <summary>
    /// The queue handle reports on udev's event processing. It needs its own context argument, but
    /// it is released independently of that context.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_queue_new", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_queue_new(IntPtr udev);
    [DllImport(LibraryName, EntryPoint = "udev_queue_get_udev_is_active", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_queue_get_udev_is_active(IntPtr queue);
    [DllImport(LibraryName, EntryPoint = "udev_queue_get_queue_is_empty", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_queue_get_queue_is_empty(IntPtr queue);
    [DllImport(LibraryName, EntryPoint = "udev_queue_get_seqnum_is_finished", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_queue_get_seqnum_is_finished(IntPtr queue, IntPtr seqnum);
    [DllImport(LibraryName, EntryPoint = "udev_queue_get_seqnum_sequence_is_finished", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_queue_get_seqnum_sequence_is_finished(IntPtr queue, IntPtr start, IntPtr end);
    [DllImport(LibraryName, EntryPoint = "udev_queue_get_queued_list_entry", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_queue_get_queued_list_entry(IntPtr queue);
    [DllImport(LibraryName, EntryPoint = "udev_queue_get_kernel_seqnum", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_queue_get_kernel_seqnum(IntPtr queue);
    [DllImport(LibraryName, EntryPoint = "udev_queue_get_udev_seqnum", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr udev_queue_get_udev_seqnum(IntPtr queue);
    /// <summary>
    /// The buffer is caller-provided memory, and length is its size in bytes.
    /// </summary>
    [DllImport(LibraryName, EntryPoint = "udev_util_encode_string", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    private static extern int udev_util_encode_string([MarshalAs(UnmanagedType.LPStr)] string str, IntPtr buffer, IntPtr length);
    public static IntPtr RetainContext(IntPtr udev) {
        // udev_ref returns the same handle it was given, now carrying one more reference. For
        // example, CreateContext leaves the count at 1 and RetainContext raises it to 2, so the
        // context is freed only after two ReleaseContext calls.
        return udev_ref(udev);
    }
    /// <summary>
    /// Releasing the last reference frees the context. Any strings taken from ReadSysPath,
    /// ReadDevPath or ReadRunPath become invalid at that point.
    /// </summary>
    public static void ReleaseContext(IntPtr udev) {
        udev_unref(udev);
    }
    public static IntPtr CreateContext() {
        // The new context starts with one reference, which makes it the handle the caller must
        // eventually pass to ReleaseContext. IntPtr.Zero means creation failed and must not be
        // passed on.
        return udev_new();
    }
    public static int ContextLogPriority(IntPtr udev) {
        // The priority uses syslog numbering, where 3 is error, 6 is info and 7 is debug. The
        // setter below takes the same scale.
        return udev_get_log_priority(udev);
    }
    public static void SetContextLogPriority(IntPtr udev, int priority) {
        udev_set_log_priority(udev, priority);
    }
    public static unsafe NativeUtf8String ReadSysPath(IntPtr udev) {
        // The three path readers return context-owned strings, and nothing is allocated for the
        // caller to free.
        return (NativeUtf8String) udev_get_sys_path(udev);
    }
    public static unsafe NativeUtf8String ReadDevPath(IntPtr udev) {
        return (NativeUtf8String) udev_get_dev_path(udev);
    }
    public static unsafe NativeUtf8String ReadRunPath(IntPtr udev) {
        return (NativeUtf8String) udev_get_run_path(udev);
    }
    public static IntPtr ReadUserData(IntPtr udev) {
        // The value read back is whatever WriteUserData last stored, or IntPtr.Zero if nothing has
        // been stored.
        return udev_get_userdata(udev);
    }
    public static void WriteUserData(IntPtr udev, IntPtr userdata) {
        udev_set_userdata(udev, userdata);
    }
    public static IntPtr RetainEnumerator(IntPtr enumerate) {
        // As with RetainContext, the same handle comes back with one more reference, and each call
        // needs its own ReleaseEnumerator.
        return udev_enumerate_ref(enumerate);
    }
    public static void ReleaseEnumerator(IntPtr enumerate) {
        udev_enumerate_unref(enumerate);
    }
    public static IntPtr EnumeratorContext(IntPtr enumerate) {
        // The context is returned without taking a reference. Passing it to ReleaseContext would
        // drop a reference the caller never took.
        return udev_enumerate_get_udev(enumerate);
    }
    /// <summary>
    /// Returns IntPtr.Zero on failure. A non-zero result must be released with ReleaseEnumerator
    /// after its list entries have been read.
    /// </summary>
    public static IntPtr CreateEnumerator(IntPtr udev) {
        return udev_enumerate_new(udev);
    }
    public static int AddSubsystemMatch(IntPtr enumerate, string subsystem) {
        // For example, AddSubsystemMatch(e, "input") followed by ScanDevices(e) leaves only
        // devices in the input subsystem in the list. The return value is zero on success or a
        // negative errno.
        return udev_enumerate_add_match_subsystem(enumerate, subsystem);
    }
    public static int AddSubsystemExclusion(IntPtr enumerate, string subsystem) {
        // Devices in the named subsystem are dropped from the next scan, even if other criteria
        // match them.
        return udev_enumerate_add_nomatch_subsystem(enumerate, subsystem);
    }
    public static int AddAttributeMatch(IntPtr enumerate, string sysattr, string value) {
        // value may be null, and then the match depends only on the sysfs attribute being present,
        // not on its content.
        return udev_enumerate_add_match_sysattr(enumerate, sysattr, value);
    }
    public static int AddAttributeExclusion(IntPtr enumerate, string sysattr, string value) {
        // A null value excludes every device that has the attribute at all.
        return udev_enumerate_add_nomatch_sysattr(enumerate, sysattr, value);
    }
    public static int AddPropertyMatch(IntPtr enumerate, string property, string value) {
        // The property key and value are compared against the device's udev properties, the same
        // key/value pairs that DevicePropertiesEntry lists.
        return udev_enumerate_add_match_property(enumerate, property, value);
    }
    public static int AddTagMatch(IntPtr enumerate, string tag) {
        // The tag is compared against the tags udev rules attached to each device, the same names
        // DeviceTagsEntry lists.
        return udev_enumerate_add_match_tag(enumerate, tag);
    }
    public static int AddParentMatch(IntPtr enumerate, IntPtr parent) {
        return udev_enumerate_add_match_parent(enumerate, parent);
    }
    public static int AddMatchIsInitialized(IntPtr enumerate) {
        // Only devices that udev has finished processing stay in the results, which matches what
        // IsDeviceInitialized reports per device.
        return udev_enumerate_add_match_is_initialized(enumerate);
    }
    public static int AddSysnameMatch(IntPtr enumerate, string sysname) {
        // The sysname is the last component of the device's sysfs path, as DeviceSysName returns
        // it.
        return udev_enumerate_add_match_sysname(enumerate, sysname);
    }
    public static int AddSyspathMatch(IntPtr enumerate, string syspath) {
        // The method name suggests a filter, but the call adds the given path to the result list
        // directly. That path is included whatever the other match criteria say.
        return udev_enumerate_add_syspath(enumerate, syspath);
    }
    public static int ScanDevices(IntPtr enumerate) {
        // Scanning fills the enumerator's list from sysfs using the recorded criteria. It returns
        // zero on success or a negative errno. List entries from an earlier scan should not be
        // relied on afterwards.
        return udev_enumerate_scan_devices(enumerate);
    }
    public static int ScanSubsystems(IntPtr enumerate) {
        // This variant fills the same list with subsystems instead of devices, so entry names are
        // subsystem paths rather than device paths.
        return udev_enumerate_scan_subsystems(enumerate);
    }
    /// <summary>
    /// Returns the first entry of the scan results, or IntPtr.Zero when nothing matched. Advance
    /// with NextListEntry until it returns IntPtr.Zero. The entries belong to the enumerate
    /// handle and become invalid once it is unreffed, so read every syspath before releasing it.
    /// </summary>
    public static IntPtr EnumerateListEntry(IntPtr enumerate) {
        // As a trace, with three matches this returns the first entry, two NextListEntry calls
        // reach the third, and one more call returns IntPtr.Zero. ListEntryName on each entry
        // gives a syspath that DeviceFromSyspath can open as an independently referenced device.
        return udev_enumerate_get_list_entry(enumerate);
    }
    public static IntPtr RetainDevice(IntPtr device) {
        // This keeps the device, together with the parent and string pointers it owns, alive past
        // a point where another holder may call ReleaseDevice.
        return udev_device_ref(device);
    }
    public static void ReleaseDevice(IntPtr device) {
        udev_device_unref(device);
    }
    public static IntPtr DeviceContext(IntPtr device) {
        // The context is returned without taking a new reference, so it stays valid only while the
        // device, or another reference the caller holds, keeps it alive.
        return udev_device_get_udev(device);
    }
    public static IntPtr DeviceFromSyspath(IntPtr udev, string syspath) {
        // The result is IntPtr.Zero when the path does not name an existing device. A non-zero
        // result starts with one reference, which ReleaseDevice must drop.
        return udev_device_new_from_syspath(udev, syspath);
    }
    public static IntPtr DeviceFromDevnum(IntPtr udev, char type, IntPtr devnum) {
        // type picks the device class: 'c' for a character device or 'b' for a block device.
        // Together with the device number it identifies one node. The ownership rule is the same
        // as for DeviceFromSyspath.
        return udev_device_new_from_devnum(udev, type, devnum);
    }
    public static IntPtr DeviceFromSubsystemSysname(IntPtr udev, string subsystem, string sysname) {
        // For example, ("block", "sda") looks up the device named sda in the block subsystem. A
        // miss returns IntPtr.Zero.
        return udev_device_new_from_subsystem_sysname(udev, subsystem, sysname);
    }
    public static IntPtr DeviceFromEnvironment(IntPtr udev) {
        // The device is built from the environment variables udev sets for programs it runs from
        // rules. Outside such a program there is nothing to read, and the result is IntPtr.Zero.
        return udev_device_new_from_environment(udev);
    }
    /// <summary>
    /// The parent is owned by the child device and is released together with it. Calling
    /// ReleaseDevice on the result without first taking a RetainDevice drops a reference the
    /// caller never held.
    /// </summary>
    public static IntPtr ParentDevice(IntPtr device) {
        // The result is IntPtr.Zero at the top of the device tree. Walking upward means calling
        // ParentDevice repeatedly on each result, and all results stay owned by the starting
        // device.
        return udev_device_get_parent(device);
    }
    /// <summary>
    /// A null subsystem or devtype is passed through as a null C pointer. No matching ancestor
    /// gives IntPtr.Zero, and the result is owned by the child just like ParentDevice.
    /// </summary>
    public static IntPtr ParentDeviceBySubsystem(IntPtr device, string subsystem, string devtype) {
        // For example, ("usb", "usb_device") climbs until it finds an ancestor whose subsystem is
        // usb and whose devtype is usb_device.
        return udev_device_get_parent_with_subsystem_devtype(device, subsystem, devtype);
    }
    /// <summary>
    /// Every device string getter returns a pointer owned by the device handle. Read or copy it
    /// before ReleaseDevice, because the memory is released with the device. A null pointer means
    /// the value is absent for this device, so callers must expect an empty wrapper.
    /// </summary>
    public static unsafe NativeUtf8String DevicePath(IntPtr device) {
        // The devpath does not include the sysfs mount point, while DeviceSysPath returns the full
        // absolute path. The syspath is the context's sys path followed by the devpath.
        return (NativeUtf8String) udev_device_get_devpath(device);
    }
    public static unsafe NativeUtf8String DeviceSubsystem(IntPtr device) {
        return (NativeUtf8String) udev_device_get_subsystem(device);
    }
    public static unsafe NativeUtf8String DeviceType(IntPtr device) {
        return (NativeUtf8String) udev_device_get_devtype(device);
    }
    public static unsafe NativeUtf8String DeviceSysPath(IntPtr device) {
        return (NativeUtf8String) udev_device_get_syspath(device);
    }
    public static unsafe NativeUtf8String DeviceSysName(IntPtr device) {
        // The sysname is the last path component. The sysnum below is its trailing digits, so
        // sysname "sda1" gives sysnum "1", and a name without trailing digits gives an absent
        // value.
        return (NativeUtf8String) udev_device_get_sysname(device);
    }
    public static unsafe NativeUtf8String DeviceSysNum(IntPtr device) {
        return (NativeUtf8String) udev_device_get_sysnum(device);
    }
    public static unsafe NativeUtf8String DeviceNode(IntPtr device) {
        // The devnode is the absolute path of the device node under the context's dev path. It is
        // absent for devices that have no node.
        return (NativeUtf8String) udev_device_get_devnode(device);
    }
    public static int IsDeviceInitialized(IntPtr device) {
        // The result is 1 once udev has handled the device and 0 otherwise, and it is not a
        // success/errno code.
        return udev_device_get_is_initialized(device);
    }
    public static IntPtr DeviceLinksEntry(IntPtr device) {
        // Each entry name is the absolute path of one symlink that udev created for the device
        // node.
        return udev_device_get_devlinks_list_entry(device);
    }
    public static IntPtr DevicePropertiesEntry(IntPtr device) {
        // Each entry name is a property key and each entry value is that property's value. For a
        // single known key, DevicePropertyValue avoids walking the list.
        return udev_device_get_properties_list_entry(device);
    }
    public static IntPtr DeviceTagsEntry(IntPtr device) {
        // Each entry name is one tag, and DeviceHasTag checks a single tag without walking the
        // list.
        return udev_device_get_tags_list_entry(device);
    }
    public static unsafe NativeUtf8String DevicePropertyValue(IntPtr device, string key) {
        // An unknown key gives the empty wrapper described above, not an error.
        return (NativeUtf8String) udev_device_get_property_value(device, key);
    }
    public static unsafe NativeUtf8String DeviceDriver(IntPtr device) {
        // The driver value is absent when no driver is bound to the device.
        return (NativeUtf8String) udev_device_get_driver(device);
    }
    public static IntPtr DeviceNumber(IntPtr device) {
        // The combined major/minor number comes back at pointer width, and it is zero for a device
        // without a node.
        return udev_device_get_devnum(device);
    }
    public static unsafe NativeUtf8String DeviceAction(IntPtr device) {
        // The action is set only on devices received from a monitor, for example "add", "remove"
        // or "change". Devices that were enumerated or looked up have no action.
        return (NativeUtf8String) udev_device_get_action(device);
    }
    public static unsafe NativeUtf8String DeviceSysattrValue(IntPtr device, string sysattr) {
        // The value is the content of the named sysfs attribute file, read on demand and kept on
        // the device handle. A missing or unreadable attribute gives the empty wrapper.
        return (NativeUtf8String) udev_device_get_sysattr_value(device, sysattr);
    }
    public static IntPtr DeviceSysattrEntry(IntPtr device) {
        // Entry names are the attribute names that can be passed to DeviceSysattrValue.
        return udev_device_get_sysattr_list_entry(device);
    }
    public static IntPtr DeviceSequenceNumber(IntPtr device) {
        // The result is 0 unless the device came from ReceiveDevice.
        return udev_device_get_seqnum(device);
    }
    public static IntPtr DeviceUsecSinceInitialized(IntPtr device) {
        // The time is measured in microseconds since udev finished initializing the device, and it
        // is 0 for a device that is not initialized.
        return udev_device_get_usec_since_initialized(device);
    }
    public static int DeviceHasTag(IntPtr device, string tag) {
        // The result is 1 when the tag is attached and 0 when it is not.
        return udev_device_has_tag(device, tag);
    }
    public static IntPtr NextListEntry(IntPtr entry) {
        // The result is IntPtr.Zero after the last entry, which ends any walk over the list.
        return udev_list_entry_get_next(entry);
    }
    public static IntPtr ListEntryByName(IntPtr entry, string name) {
        // The lookup finds the entry with the given name in the same list, or returns IntPtr.Zero
        // when no entry has that name.
        return udev_list_entry_get_by_name(entry, name);
    }
    public static unsafe NativeUtf8String ListEntryName(IntPtr entry) {
        // The strings from these two readers live as long as the handle that owns the list, not
        // just the entry.
        return (NativeUtf8String) udev_list_entry_get_name(entry);
    }
    public static unsafe NativeUtf8String ListEntryValue(IntPtr entry) {
        // The value is absent for lists whose entries carry only a name, such as enumeration
        // results and tags.
        return (NativeUtf8String) udev_list_entry_get_value(entry);
    }
    public static IntPtr RetainMonitor(IntPtr monitor) {
        // This adds one reference, so a monitor shared between owners survives until each owner
        // has called ReleaseMonitor.
        return udev_monitor_ref(monitor);
    }
    public static void ReleaseMonitor(IntPtr monitor) {
        udev_monitor_unref(monitor);
    }
    public static IntPtr MonitorContext(IntPtr monitor) {
        // The context is returned without taking a reference, following the same rule as
        // EnumeratorContext and DeviceContext.
        return udev_monitor_get_udev(monitor);
    }
    public static IntPtr CreateNetlinkMonitor(IntPtr udev, string name) {
        // See the import above for the meaning of the name argument. The result is IntPtr.Zero on
        // failure, for example when the socket cannot be opened.
        return udev_monitor_new_from_netlink(udev, name);
    }
    public static IntPtr CreateSocketMonitor(IntPtr udev, string socketPath) {
        // The monitor listens on the given socket path instead of netlink. Failure returns
        // IntPtr.Zero.
        return udev_monitor_new_from_socket(udev, socketPath);
    }
    /// <summary>
    /// Must be called before polling the descriptor from MonitorFileDescriptor or calling
    /// ReceiveDevice. Returns zero on success or a negative error number.
    /// </summary>
    public static int EnableMonitorReceiving(IntPtr monitor) {
        return udev_monitor_enable_receiving(monitor);
    }
    public static int SetMonitorBufferSize(IntPtr monitor, int size) {
        // The size is given in bytes for the monitor socket's receive buffer. The return value is
        // zero on success or a negative errno.
        return udev_monitor_set_receive_buffer_size(monitor, size);
    }
    public static int MonitorFileDescriptor(IntPtr monitor) {
        // Polling this descriptor for readability tells when ReceiveDevice has an event to return.
        // The descriptor stays owned by the monitor.
        return udev_monitor_get_fd(monitor);
    }
    /// <summary>
    /// Returns IntPtr.Zero when no event is pending or on error. A non-zero result is a new device
    /// reference the caller must release with ReleaseDevice.
    /// </summary>
    public static IntPtr ReceiveDevice(IntPtr monitor) {
        return udev_monitor_receive_device(monitor);
    }
    /// <summary>
    /// Filters take effect for events received after EnableMonitorReceiving. After receiving
    /// has started, UpdateMonitorFilter must be called for a changed filter to apply.
    /// </summary>
    public static int AddMonitorSubsystemFilter(IntPtr monitor, string subsystem, string devtype) {
        // devtype may be null to accept the whole subsystem. The return value is zero on success
        // or a negative errno.
        return udev_monitor_filter_add_match_subsystem_devtype(monitor, subsystem, devtype);
    }
    public static int AddMonitorTagFilter(IntPtr monitor, string tag) {
        // Only devices carrying the tag pass this filter, and it follows the same update rule as
        // subsystem filters.
        return udev_monitor_filter_add_match_tag(monitor, tag);
    }
    public static int UpdateMonitorFilter(IntPtr monitor) {
        // This call installs the filters recorded so far onto the monitor socket. Before it runs,
        // newly added filters do not affect events on an active monitor.
        return udev_monitor_filter_update(monitor);
    }
    public static int RemoveMonitorFilter(IntPtr monitor) {
        // All installed filters are dropped from the socket, so every event passes again until new
        // filters are added and updated.
        return udev_monitor_filter_remove(monitor);
    }
    public static IntPtr RetainQueue(IntPtr queue) {
        // This adds one reference, which ReleaseQueue must balance like every other Retain* call.
        return udev_queue_ref(queue);
    }
    public static void ReleaseQueue(IntPtr queue) {
        udev_queue_unref(queue);
    }
    public static IntPtr QueueContext(IntPtr queue) {
        // The context is returned without taking a new reference.
        return udev_queue_get_udev(queue);
    }
    /// <summary>
    /// Returns IntPtr.Zero on failure. A non-zero result must be released with ReleaseQueue.
    /// </summary>
    public static IntPtr QueueContextCopy(IntPtr udev) {
        return udev_queue_new(udev);
    }
    public static int IsQueueUdevActive(IntPtr queue) {
        // The result is 1 when the udev daemon is running and 0 when it is not.
        return udev_queue_get_udev_is_active(queue);
    }
    public static int IsQueueEmpty(IntPtr queue) {
        // The result is 1 when no events are waiting to be processed and 0 while some are still
        // queued.
        return udev_queue_get_queue_is_empty(queue);
    }
    public static int IsSeqnumFinished(IntPtr queue, IntPtr seqnum) {
        // seqnum is a kernel event number, such as one returned by DeviceSequenceNumber. The
        // result is 1 when that event has been handled.
        return udev_queue_get_seqnum_is_finished(queue, seqnum);
    }
    public static int IsSeqnumSequenceFinished(IntPtr queue, IntPtr start, IntPtr end) {
        // The range runs from start to end, given as kernel event numbers at pointer width. The
        // result is 1 or 0 as above.
        return udev_queue_get_seqnum_sequence_is_finished(queue, start, end);
    }
    public static IntPtr QueuedListEntry(IntPtr queue) {
        // Entries follow the same list rules as enumeration results and belong to the queue
        // handle.
        return udev_queue_get_queued_list_entry(queue);
    }
    public static IntPtr KernelSeqnum(IntPtr queue) {
        // This is the latest event number the kernel has issued. UdevSeqnum below is the one udev
        // has reached.
        return udev_queue_get_kernel_seqnum(queue);
    }
    public static IntPtr UdevSeqnum(IntPtr queue) {
        return udev_queue_get_udev_seqnum(queue);
    }
    public static int EncodeString(string str, IntPtr buffer, IntPtr length) {
        // Characters that are unsafe in udev identifiers are written into the buffer as a
        // backslash, x and two hex digits, so a space becomes \x20. The return value is zero on
        // success or negative when the arguments or buffer are unusable.
        return udev_util_encode_string(str, buffer, length);
    }
}
