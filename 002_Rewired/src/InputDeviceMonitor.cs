/*
 * Tracks controller-type input devices through udev and keeps a shared list of device objects for
 * them. The constructor creates a udev context, enables a monitor for the "input" subsystem,
 * enumerates the current event devices, and starts a thread that polls the monitor's file
 * descriptor every 250 ms. That thread only queues event addresses under the incomingEvents lock.
 * The owner must call DispatchPendingEvents, which drains the queue and, if anything arrived,
 * re-enumerates every device and raises DevicesChanged on the calling thread. The devices list is
 * locked on itself for every read and rebuild, and Dispose stops the thread before releasing the
 * native handles.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Rewired;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;

internal class InputDeviceMonitor : IDisposable {

	/// <summary>
	/// Pause between polls of the monitor. Each poll drains every event ready at that moment, so a
	/// hot-plug is queued at most about this long after it happens.
	/// </summary>
	private const int PollIntervalMs = 250;
    /// <summary>
    /// udev property checked first by HasJoystickProperty. A positive integer value marks the
    /// device as a joystick.
    /// </summary>
    private const string JoystickPropertyName = "ID_INPUT_JOYSTICK";

    private Thread pollThread;
	/// <summary>
	/// Written by StopThread and read by the poll loop on every pass. It is volatile so the poll
	/// thread sees the write without taking a lock.
	/// </summary>
	private volatile bool stopRequested;
	private volatile IntPtr udevContext;
	private volatile int monitorFd;
	private volatile IntPtr udevMonitor;
	/// <summary>
	/// Filled by the poll thread and emptied by DispatchPendingEvents. The queue object itself is
	/// the lock both sides take.
	/// </summary>
	private volatile Queue<DeviceAddress> incomingEvents;
	/// <summary>
	/// Used only by the thread that calls DispatchPendingEvents, so it is accessed without a lock.
	/// </summary>
	private volatile Queue<DeviceAddress> pendingEvents;
	/// <summary>
	/// Shared between GetDevicesSnapshot, GetDeviceInfos, UpdateDevices and Dispose. Every access
	/// except the one in Dispose locks on this list object.
	/// </summary>
	private volatile List<IDeviceUpdater> devices;
	/// <summary>
	/// An fd set and a timeval buffer passed to select in PollMonitor. Both are created in
	/// InitializeMonitor.
	/// </summary>
	private NativeBuffer readFdSet;
	private NativeBuffer timeoutBuffer;
	private Action devicesChanged;
	private Boolean disposed;

	public event Action DevicesChanged {
		// Lock-free add: combine the handler with the current delegate and publish it with
		// CompareExchange. If another thread changed the field in the meantime, the returned value
		// differs and the loop retries from that newer value.
		add {
			System.Action action;
			System.Action action2 = this.devicesChanged;
			do {
				action = action2;
				System.Action action3 = (System.Action)System.Delegate.Combine(action, value);
				action2 = Interlocked.CompareExchange<System.Action>(ref this.devicesChanged, action3, action);
			}
			while (action2 != action);
		}
		// Same retry loop, using Delegate.Remove. Removing a handler that was never added leaves
		// the delegate as it was.
		remove {
			System.Action action;
			System.Action action2 = this.devicesChanged;
			do {
				action = action2;
				System.Action action3 = (System.Action)System.Delegate.Remove(action, value);
				action2 = Interlocked.CompareExchange<System.Action>(ref this.devicesChanged, action3, action);
			}
			while (action2 != action);
		}
	}

    public InputDeviceMonitor() {
		this.incomingEvents = new Queue<DeviceAddress>();
		this.pendingEvents = new Queue<DeviceAddress>();
		this.devices = new List<IDeviceUpdater>();
		try {
			this.udevContext = UdevBackendRouter.CreateContext();
			// With no context the constructor stops here, leaving no monitor, no thread and an
			// empty list. StopThread later returns at once because pollThread is null.
			if (this.udevContext == IntPtr.Zero) {
				return;
			}
		} catch (Exception e) {
			throw e;
		}
		// The monitor is enabled before the first scan, and the thread starts only after both are
		// ready.
		this.InitializeMonitor(this.udevContext);
		this.EnumerateDevices(this.udevContext);
		this.pollThread = new Thread(new ThreadStart(this.PollThreadProc));
		this.pollThread.Start();
		// Spins until the thread is running, so IsAlive is true when the constructor returns.
		while (!this.pollThread.IsAlive) {
		}
	}

	/// <summary>
	/// Copies incomingEvents into pendingEvents under the lock, so the poll thread waits only for
	/// the copy. The addresses are then discarded. For example, three queued add or remove events
	/// lead to a single RefreshDevices call. If this is never called, events pile up and
	/// DevicesChanged never fires.
	/// </summary>
	public void DispatchPendingEvents() {
		Queue<DeviceAddress> obj;
		Monitor.Enter(obj = this.incomingEvents);
		try {
			while (this.incomingEvents.Count > 0) {
				this.pendingEvents.Enqueue(this.incomingEvents.Dequeue());
			}
		} finally {
			Monitor.Exit(obj);
		}
		var hasEvents = false;
		while (this.pendingEvents.Count > 0) {
			this.pendingEvents.Dequeue();
			hasEvents = true;
		}
		if (hasEvents) {
			this.RefreshDevices();
		}
	}

	/// <summary>
	/// Returns a copy made under the lock, so later rebuilds do not change the returned array. Its
	/// entries may still be disposed by a later UpdateDevices.
	/// </summary>
	public IDeviceUpdater[] GetDevicesSnapshot() {
		List<IDeviceUpdater> obj;
		Monitor.Enter(obj = this.devices);
		try {
			return this.devices.ToArray();
		} finally {
			Monitor.Exit(obj);
		}
	}

	/// <summary>
	/// Builds a new list of the entries that implement IJoystick, keeping list order.
	/// </summary>
	public List<IJoystick> GetDeviceInfos() {
		var list = new List<IJoystick>();
		List<IDeviceUpdater> obj;
		Monitor.Enter(obj = this.devices);
		try {
			for (int i = 0; i < this.devices.Count; i++) {
				if (this.devices[i] is IJoystick) {
					list.Add(this.devices[i] as IJoystick);
				}
			}
		} finally {
			Monitor.Exit(obj);
		}
		return list;
	}

	/// <summary>
	/// Stores the monitor's file descriptor so PollMonitor can select on it.
	/// </summary>
	private void InitializeMonitor(IntPtr context) {
		this.readFdSet = NativeBitArray.CreateBitBuffer();
		this.timeoutBuffer = new NativeBuffer(NativeStructs.TimeVal.Size);
		this.udevMonitor = UdevBackendRouter.CreateNetlinkMonitor(context, "udev");
		UdevBackendRouter.AddMonitorSubsystemFilter(this.udevMonitor, "input", null);
		UdevBackendRouter.EnableMonitorReceiving(this.udevMonitor);
		this.monitorFd = UdevBackendRouter.MonitorFileDescriptor(this.udevMonitor);
	}

	/// <summary>
	/// Keeps event devices whose parent sysname starts with "input" and that pass IsJoystick, then
	/// fills one DeviceBinding per kept device from the parent and its bluetooth or usb ancestor.
	/// The result goes to UpdateDevices.
	/// </summary>
	private void EnumerateDevices(IntPtr context) {
		ControllerIgnoreList.EnsureInitialized();
		IntPtr enumerator = IntPtr.Zero;
		var list = new List<DeviceBinding>();
		try {
			enumerator = UdevBackendRouter.CreateEnumerator(context);
			UdevBackendRouter.AddSubsystemMatch(enumerator, "input");
			UdevBackendRouter.AddSysnameMatch(enumerator, "event*");
			UdevBackendRouter.ScanDevices(enumerator);
			IntPtr entry = UdevBackendRouter.EnumerateListEntry(enumerator);
			while (entry != IntPtr.Zero) {
				var sysPath = (string)UdevBackendRouter.ListEntryName(entry);
				IntPtr device = UdevBackendRouter.DeviceFromSyspath(context, sysPath);
				if (device != IntPtr.Zero) {
					IntPtr parent = UdevBackendRouter.ParentDevice(device);
					if (parent != IntPtr.Zero && UdevBackendRouter.DeviceSysName(parent).ToString().StartsWith("input") && IsJoystick(parent)) {
						var binding = new DeviceBinding();
						IntPtr bluetoothDevice = UdevBackendRouter.FindDeviceBySubsystem(device, "bluetooth", "link");
						// A bluetooth link ancestor marks the device as bluetooth; its address is read
						// later instead of USB strings.
						binding.IsBluetooth = (bluetoothDevice != IntPtr.Zero);
						binding.ParentSysPath = (string)UdevBackendRouter.DeviceSysPath(parent);
						binding.Name = StringTools.SanitizeDeviceString((string)UdevBackendRouter.DeviceSysattrValue(parent, "name"));
						try {
							// A missing or non-hex value throws and is swallowed, leaving VendorId
							// unchanged. For example, "045e" parses as 0x045E, which is 1118.
							binding.VendorId = Convert.ToInt32((string)UdevBackendRouter.DeviceSysattrValue(parent, "id/vendor"), 16);
						} catch {
						}
						try {
							binding.ProductId = Convert.ToInt32((string)UdevBackendRouter.DeviceSysattrValue(parent, "id/product"), 16);
						} catch {
						}
						// The ids are cast to ushort for the ignore check. An ignored device gets
						// no further attributes read.
						if (!ControllerIgnoreList.IsDeviceIgnored((ushort)binding.VendorId, (ushort)binding.ProductId)) {
							// The binding is added before its remaining fields are set. Because it
							// is the same object, those later assignments still show in the list.
							list.Add(binding);
							binding.BusType = (string)UdevBackendRouter.DeviceSysattrValue(parent, "id/bustype");
							binding.Version = (string)UdevBackendRouter.DeviceSysattrValue(parent, "id/version");
							if (!binding.IsBluetooth) {
								IntPtr usbDevice = UdevBackendRouter.FindDeviceBySubsystem(device, "usb", "usb_device");
								if (usbDevice != IntPtr.Zero) {
									binding.Manufacturer = StringTools.SanitizeDeviceString((string)UdevBackendRouter.DeviceSysattrValue(usbDevice, "manufacturer"));
									binding.ProductName = StringTools.SanitizeDeviceString((string)UdevBackendRouter.DeviceSysattrValue(usbDevice, "product"));
									binding.SerialNumber = StringTools.SanitizeDeviceString((string)UdevBackendRouter.DeviceSysattrValue(usbDevice, "serial"));
								} else {
									binding.ProductName = binding.Name;
								}
							} else {
								binding.BluetoothAddress = (string)UdevBackendRouter.DeviceSysattrValue(bluetoothDevice, "address");
								binding.ProductName = binding.Name;
							}
							binding.Capabilities.Abs = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/abs");
							binding.Capabilities.Ev = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/ev");
							binding.Capabilities.Ff = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/ff");
							binding.Capabilities.Key = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/key");
							binding.Capabilities.Led = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/led");
							binding.Capabilities.Msc = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/msc");
							binding.Capabilities.Rel = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/rel");
							binding.Capabilities.Snd = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/snd");
							binding.Capabilities.Sw = (string)UdevBackendRouter.DeviceSysattrValue(parent, "capabilities/sw");
							binding.SysPath = (string)UdevBackendRouter.DeviceSysPath(device);
							binding.SysName = (string)UdevBackendRouter.DeviceSysName(device);
							binding.SysNum = (string)UdevBackendRouter.DeviceSysNum(device);
							binding.DevNode = (string)UdevBackendRouter.DeviceNode(device);
							// Identifier holds the same device node path as DevNode.
							binding.Identifier = (string)UdevBackendRouter.DeviceNode(device);
							binding.DevType = (string)UdevBackendRouter.DeviceType(device);
							// Only a return value of 1 counts as initialized.
							binding.IsInitialized = (UdevBackendRouter.IsDeviceInitialized(device) == 1);
							// Runs last so the hash sees every field set above.
							binding.ComputeHashId();
						}
					}
					// Each native device is released whether or not it was kept; the binding keeps
					// only the values read from it.
					UdevBackendRouter.ReleaseDevice(device);
				}
				entry = UdevBackendRouter.NextListEntry(entry);
			}
		} catch {
			// A failed enumeration keeps the device list as it is rather than replacing it with the
			// devices read before the failure.
			return;
		} finally {
			// Runs after both a completed scan and a caught failure, so the enumerator is always
			// released.
			if (enumerator != IntPtr.Zero) {
				UdevBackendRouter.ReleaseEnumerator(enumerator);
			}
		}
		this.UpdateDevices(list);
	}

	/// <summary>
	/// Rebuilds the device list in enumeration order. A binding that an existing matcher accepts
	/// keeps that matcher; otherwise a new filter is made and dropped, and disposed, if invalid.
	/// Entries not matched again are disposed and removed from the list.
	/// </summary>
	private void UpdateDevices(List<DeviceBinding> bindings) {
		var list = new List<IDeviceUpdater>();
		List<IDeviceUpdater> obj;
		Monitor.Enter(obj = this.devices);
		try {
			for (int i = 0; i < bindings.Count; i++) {
				DeviceBinding binding = bindings[i];
				if (binding != null) {
					// Searches the old list, so a device found again keeps its existing object.
					// Only entries that are DeviceMatcher instances can be reused this way.
					DeviceMatcher matcher = this.FindMatchingDevice(this.devices, binding);
					if (matcher != null) {
						list.Add(matcher);
					} else {
						var filter = new DeviceFilter(binding);
						if (filter.IsReady) {
							list.Add(filter);
						} else {
							filter.Dispose();
						}
					}
				}
			}
			// Old entries missing from the new list are disposed before the list is replaced.
			for (int i = 0; i < this.devices.Count; i++) {
				if (!list.Contains(this.devices[i])) {
					this.devices[i].Dispose();
				}
			}
			// The list is refilled in place rather than swapped, so the object used as the lock
			// stays the same.
			this.devices.Clear();
			for (int i = 0; i < list.Count; i++) {
				this.devices.Add(list[i]);
			}
		} finally {
			Monitor.Exit(obj);
		}
	}

	/// <summary>
	/// The whole re-scan runs synchronously on the thread that called DispatchPendingEvents.
	/// </summary>
	private void RefreshDevices() {
		this.EnumerateDevices(this.udevContext);
		// The handler runs on the thread that called DispatchPendingEvents, after the device list
		// is already replaced. The handler is read once, so an unsubscribe on another thread
		// cannot leave it null between the check and the call.
		Action handler = this.devicesChanged;
		if (handler != null) {
			handler();
		}
	}

	/// <summary>
	/// Returns the first match in list order. Returns null if either argument is null or nothing
	/// matches.
	/// </summary>
	private DeviceMatcher FindMatchingDevice(List<IDeviceUpdater> deviceList, DeviceBinding binding) {
		if (deviceList != null && binding != null) {
			for (int i = 0; i < deviceList.Count; i++) {
				var matcher = deviceList[i] as DeviceMatcher;
				if (matcher != null && matcher.Matches(binding)) {
					return matcher;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Three checks in order: the ID_INPUT_JOYSTICK property, then any js child node, then a
	/// supported special vendor and product pair.
	/// </summary>
	private static bool IsJoystick(IntPtr device) {
		if (HasJoystickProperty(device)) {
			return true;
		}
		int index = 0;
		// Reads js0/dev through js31/dev, so a device that fails every check costs 32 attribute
		// reads here.
		while (index < 32) {
			var joystickNode = (string)UdevBackendRouter.DeviceSysattrValue(device, "js" + index + "/dev");
			if (!string.IsNullOrEmpty(joystickNode)) {
				return true;
			}
			index++;
		}
		try {
			// A missing or unparsable id throws and makes the method return false. The cast keeps
			// only the low 16 bits.
			var vendorId = (ushort)Convert.ToInt32((string)UdevBackendRouter.DeviceSysattrValue(device, "id/vendor"), 16);
			var productId = (ushort)Convert.ToInt32((string)UdevBackendRouter.DeviceSysattrValue(device, "id/product"), 16);
			if (DeviceFilter.IsSupportedSpecialDevice(vendorId, productId)) {
				return true;
			}
		} catch {
			return false;
		}
		return false;
	}

	/// <summary>
	/// Returns true only for a numeric value above zero. For example, "1" gives true, while "0",
	/// "abc" or no value give false.
	/// </summary>
	private static bool HasJoystickProperty(IntPtr device) {
		var text = (string)UdevBackendRouter.DevicePropertyValue(device, InputDeviceMonitor.JoystickPropertyName);
		if (!string.IsNullOrEmpty(text)) {
			int num;
			if (int.TryParse(text, out num)) {
				return num > 0;
			}
		}
		return false;
	}

	/// <summary>
	/// Logs the name and value of each udev property of the device.
	/// </summary>
	private static void LogProperties(IntPtr device) {
		IntPtr entry = UdevBackendRouter.DevicePropertiesEntry(device);
		while (entry != IntPtr.Zero) {
			var name = (string)UdevBackendRouter.ListEntryName(entry);
			var value = (string)UdevBackendRouter.ListEntryValue(entry);
			Logger.Log("Property Name = " + name + " Value = " + value);
			entry = UdevBackendRouter.NextListEntry(entry);
		}
	}

	/// <summary>
	/// Logs the name of each udev tag on the device.
	/// </summary>
	private static void LogTags(IntPtr device) {
		IntPtr entry = UdevBackendRouter.DeviceTagsEntry(device);
		while (entry != IntPtr.Zero) {
			var name = (string)UdevBackendRouter.ListEntryName(entry);
			Logger.Log("Tag Name = " + name);
			entry = UdevBackendRouter.NextListEntry(entry);
		}
	}

	/// <summary>
	/// Logs the name of each sysfs attribute of the device.
	/// </summary>
	private static void LogSysattrs(IntPtr device) {
		IntPtr entry = UdevBackendRouter.DeviceSysattrEntry(device);
		while (entry != IntPtr.Zero) {
			var name = (string)UdevBackendRouter.ListEntryName(entry);
			Logger.Log("Sysattr = " + name);
			entry = UdevBackendRouter.NextListEntry(entry);
		}
	}

	/// <summary>
	/// Logs each device link of the device.
	/// </summary>
	private static void LogDevlinks(IntPtr device) {
		IntPtr entry = UdevBackendRouter.DeviceLinksEntry(device);
		while (entry != IntPtr.Zero) {
			var name = (string)UdevBackendRouter.ListEntryName(entry);
			Logger.Log("Devlink = " + name);
			entry = UdevBackendRouter.NextListEntry(entry);
		}
	}

	private void OnDeviceEvent(DeviceAddress address) {
	}

	/// <summary>
	/// Each pass drains the monitor and then sleeps. After StopThread sets the flag, the thread
	/// exits within one poll plus one interval.
	/// </summary>
	private void PollThreadProc() {
		while (!this.stopRequested) {
			this.PollMonitor(this.monitorFd, this.udevMonitor);
			Thread.Sleep(InputDeviceMonitor.PollIntervalMs);
		}
	}

	/// <summary>
	/// Holds the incomingEvents lock for the whole drain, so DispatchPendingEvents waits meanwhile.
	/// The set is reset to only this fd, and nfds is fd + 1, as select requires.
	/// </summary>
	private void PollMonitor(Int32 fd, IntPtr monitor) {
		Queue<DeviceAddress> queue;
		Monitor.Enter(queue = this.incomingEvents);
		try {
			NativeBitArray.ClearAll(this.readFdSet);
			NativeBitArray.SetBit(fd, this.readFdSet);
			// The set is not rebuilt inside the loop. A select that reports the fd ready leaves
			// its bit set for the next call, and one that does not ends the loop. A failed select,
			// or a null received device, also ends it.
			while (NativeBitArray.Select(fd + 1, (IntPtr)this.readFdSet, IntPtr.Zero, IntPtr.Zero, (IntPtr)this.timeoutBuffer) >= 0) {
				if (!NativeBitArray.GetBit(fd, this.readFdSet)) {
					break;
				}
				IntPtr device = UdevBackendRouter.ReceiveDevice(monitor);
				if (device == IntPtr.Zero) {
					break;
				}
				// Each event is recorded as its device node, subsystem, device type and action
				// strings before the native device is released.
				var address = new DeviceAddress((string)UdevBackendRouter.DeviceNode(device), (string)UdevBackendRouter.DeviceSubsystem(device), (string)UdevBackendRouter.DeviceType(device), (string)UdevBackendRouter.DeviceAction(device));
				this.incomingEvents.Enqueue(address);
				UdevBackendRouter.ReleaseDevice(device);
			}
		} finally {
			Monitor.Exit(queue);
		}
	}

	/// <summary>
	/// Sets the stop flag and, when disposing is true, spins until the thread exits. Dispose(bool)
	/// always passes true, so the finalizer path waits too.
	/// </summary>
	private void StopThread(Boolean disposing) {
		if (this.pollThread == null) {
			return;
		}
		this.stopRequested = true;
		if (disposing) {
			while (this.pollThread.IsAlive) {
			}
		}
	}

    public void Dispose() {
		this.Dispose(true);
        // The finalizer is suppressed because native handles are already released here.
        GC.SuppressFinalize(this);
    }

	~InputDeviceMonitor() {
		this.Dispose(false);
	}

	/// <summary>
	/// Device entries and the native select buffers are disposed only on the explicit Dispose
	/// path; the udev monitor and context are released on both. The disposed flag makes repeat
	/// calls no-ops.
	/// </summary>
	protected virtual void Dispose(Boolean disposing) {
		if (this.disposed) {
			return;
		}
		if (disposing) {
			for (int i = 0; i < this.devices.Count; i++) {
				if (this.devices[i] != null) {
					this.devices[i].Dispose();
				}
			}
			this.devices.Clear();
		}
		// The thread is stopped before the monitor is released, so PollMonitor is no longer using
		// the monitor handle when it is freed.
		this.StopThread(true);
		if (disposing && this.readFdSet != null) {
			this.readFdSet.Dispose();
			this.timeoutBuffer.Dispose();
		}
		if (this.udevMonitor != IntPtr.Zero) {
			UdevBackendRouter.ReleaseMonitor(this.udevMonitor);
		}
		if (this.udevContext != IntPtr.Zero) {
			UdevBackendRouter.ReleaseContext(this.udevContext);
		}
		this.disposed = true;
	}
}
