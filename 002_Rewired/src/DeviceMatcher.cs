/*
 * Wraps an input device opened through a POSIX file descriptor, as an abstract base for concrete
 * device types. The constructor rejects a null binding and opens the device read-only. It then
 * fills the binding's force-feedback flags through ioctl calls, reopens the device read-write when
 * that read succeeds, and calls the subclass's Initialize. Most public properties pass binding
 * fields through, and the descriptor's open mode decides IsWritable. Dispose and the finalizer
 * share one guarded path that closes the descriptor once.
 */
using System;
using Rewired;
using Rewired.HID.Drivers;
using Rewired.Utils.Classes.Data;

internal abstract class DeviceMatcher : IDisposable, IDeviceUpdater
{
	/// <summary>
	/// Sizes the capability buffer in ReadCapabilities and is used nowhere else.
	/// </summary>
	private const int CapabilityBitCount = 50;

	private readonly DeviceBinding _deviceInfo;

	private OpenMode _openMode;

	protected bool VibrationChanged;

	private bool _disposed;

	/// <summary>
	/// -1 marks no open handle, and IsHandleOpen treats any negative value as closed.
	/// </summary>
	private int _fd = -1;

	public abstract InputKind DeviceKind { get; }

	/// <summary>
	/// Runs from the base constructor through OpenDevice, before the derived constructor body. The
	/// handle may still be closed or read-only by then, so implementations should check
	/// IsHandleOpen or IsWritable.
	/// </summary>
	protected abstract void Initialize();

	public abstract void Update(UpdateLoopType updateLoop);

	public abstract void UpdateFinished();

	public abstract void SetVibration(int motorIndex, float strength, bool stopOthers);

	public abstract void StopVibration();

	protected bool IsHandleOpen
	{
		get { return _fd >= 0; }
	}

	protected int Handle
	{
		get { return _fd; }
	}

	/// <summary>
	/// A handle opened read-only reports as not writable.
	/// </summary>
	protected bool IsWritable
	{
		get
		{
			if (!IsHandleOpen)
			{
				return false;
			}
			if (_openMode == OpenMode.ReadWrite)
			{
				return true;
			}
			return _openMode == OpenMode.WriteOnly;
		}
	}

	public string DisplayName
	{
		get { return _deviceInfo.Name; }
	}

	public DeviceMatcher(DeviceBinding deviceInfo)
	{
		if (deviceInfo == null)
		{
			throw new ArgumentNullException("deviceInfo");
		}
		_deviceInfo = deviceInfo;
		// A derived instance therefore exists only after an open attempt, whether that attempt
		// succeeded or not.
		OpenDevice();
	}

	public DeviceBinding DeviceInfo
	{
		get { return _deviceInfo; }
	}

	public string Name
	{
		get { return _deviceInfo.Name; }
	}

	public string ProductName
	{
		get { return _deviceInfo.ProductName; }
	}

	public string Manufacturer
	{
		get { return _deviceInfo.Manufacturer; }
	}

	public int VendorId
	{
		get { return _deviceInfo.VendorId; }
	}

	public int ProductId
	{
		get { return _deviceInfo.ProductId; }
	}

	public PidVid VendorProductId
	{
		get { return _deviceInfo.DeviceIds; }
	}

	public Guid InstanceGuid
	{
		get { return _deviceInfo.HashId; }
	}

	public bool IsBluetoothDevice
	{
		get { return _deviceInfo.IsBluetooth; }
	}

	public HIDDeviceDriver HidDriver
	{
		get { return null; }
	}

	public Controller.Extension Extension
	{
		get { return null; }
	}

	public bool SupportsVibration
	{
		get { return _deviceInfo.ForceFeedback.Rumble; }
	}

	public int VibrationMotorCount
	{
		get
		{
			if (!SupportsVibration)
			{
				return 0;
			}
			// When the Rumble flag is set, two motors are reported.
			return 2;
		}
	}

	// IDeviceUpdater names for the members above.
	public string HardwareName => Name;
	public string Identifier => _deviceInfo.Identifier;
	public PidVid PidVid => VendorProductId;
	// Version holds the hex sysfs id/version. It is empty when that attribute is missing, and
	// Convert.ToInt32 throws on an empty string, so that case reads as 0.
	public int DeviceVersion => string.IsNullOrEmpty(_deviceInfo.Version) ? 0 : Convert.ToInt32(_deviceInfo.Version, 16);

	public void Acquire()
	{
	}

	public void Unacquire()
	{
	}

	public bool IsAttached()
	{
		return IsHandleOpen;
	}

	public bool Matches(DeviceBinding other)
	{
		// A null binding yields false instead of throwing, and every other comparison is left to
		// MatchesBinding.
		if (other == null)
		{
			return false;
		}
		return _deviceInfo.MatchesBinding(other);
	}

	/// <summary>
	/// If the handle is already open in the requested mode, it is reused without a reopen.
	/// Otherwise the current handle is closed first, and a failed close returns false with the old
	/// handle still in place.
	/// </summary>
	protected bool TryOpenHandle(OpenMode state)
	{
		if (IsHandleOpen)
		{
			if (_openMode == state)
			{
				return true;
			}
			if (!CloseHandle())
			{
				return false;
			}
		}
		_fd = PosixFile.Open(_deviceInfo.Identifier, GetOpenFlags(state), 0);
		// A failed open leaves _fd negative with any earlier handle already closed. The stale
		// _openMode does no harm, because IsWritable checks IsHandleOpen first.
		if (_fd < 0)
		{
			return false;
		}
		PosixFile.Fcntl(_fd, 4, 4000);
		_openMode = state;
		return true;
	}

	protected bool CloseHandle()
	{
		if (!IsHandleOpen)
		{
			return true;
		}
		// When close fails, _fd is kept so the handle still counts as open.
		if (PosixFile.Close(_fd) < 0)
		{
			return false;
		}
		_fd = -1;
		// This resets the mode so that a closed handle carries no write mode.
		_openMode = OpenMode.ReadOnly;
		return true;
	}

	/// <summary>
	/// Opens read-only to read the capability bits, then reopens read-write. If that reopen fails,
	/// it falls back to read-only so a handle stays open. Initialize runs only when the
	/// first open succeeded.
	/// </summary>
	private void OpenDevice()
	{
		if (!TryOpenHandle(OpenMode.ReadOnly))
		{
			return;
		}
		// The read-write reopen is attempted only after the capability read succeeds. If it fails,
		// the handle has already been closed, so read-only is retried.
		if (ReadCapabilities(_deviceInfo.ForceFeedback) && !TryOpenHandle(OpenMode.ReadWrite))
		{
			TryOpenHandle(OpenMode.ReadOnly);
		}
		Initialize();
	}

	private bool ReadCapabilities(ForceFeedbackFlags flags)
	{
		if (!IsHandleOpen)
		{
			return false;
		}
		// NativeWordSize counts bytes, so bitCount is the buffer's length in bytes: 1 + 50/8 = 7
		// words of 8 bytes (56 bytes) on 64-bit, 13 words of 4 (52 bytes) on 32-bit, which hold
		// the force-feedback bits 80 to 97 tested below.
		int wordCount = 1 + CapabilityBitCount / WordSizeInfo.NativeWordSize;
		int bitCount = wordCount * WordSizeInfo.NativeWordSize;
		NativeBuffer buffer = new NativeBuffer(wordCount * (Rewired.Utils.SystemInfo.is64Bit ? 8 : 4));
		// When this ioctl fails, the method returns false before setting any flag, and OpenDevice
		// then keeps the read-only handle.
		if (IoctlNative.InvokeIoctl(Handle, (ulong)DeviceDescriptorLayouts.GetBitRequest(DeviceDescriptorLayouts.EvFf, bitCount), (IntPtr)buffer) < 0)
		{
			return false;
		}
		flags.Sine = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfSine, (IntPtr)buffer);
		flags.Constant = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfConstant, (IntPtr)buffer);
		flags.Square = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfSquare, (IntPtr)buffer);
		flags.Triangle = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfTriangle, (IntPtr)buffer);
		flags.SawUp = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfSawUp, (IntPtr)buffer);
		flags.SawDown = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfSawDown, (IntPtr)buffer);
		flags.Ramp = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfRamp, (IntPtr)buffer);
		flags.Spring = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfSpring, (IntPtr)buffer);
		flags.Friction = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfFriction, (IntPtr)buffer);
		flags.Damper = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfDamper, (IntPtr)buffer);
		flags.Inertia = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfInertia, (IntPtr)buffer);
		flags.Custom = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfCustom, (IntPtr)buffer);
		flags.Gain = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfGain, (IntPtr)buffer);
		flags.Autocenter = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfAutocenter, (IntPtr)buffer);
		flags.Rumble = WordSizeInfo.IsBitSet(DeviceDescriptorLayouts.FfRumble, (IntPtr)buffer);
		long effectCount;
		IoctlNative.InvokeIoctl(Handle, (ulong)DeviceDescriptorLayouts.GetEffectsRequest(), out effectCount);
		// The effect count arrives as a long and is narrowed to int.
		flags.EffectCount = (int)effectCount;
		return true;
	}

	private int GetOpenFlags(OpenMode state)
	{
		// The returned values are the POSIX O_RDONLY, O_WRONLY and O_RDWR flags, which are
		// numerically equal to the enum values. Any value outside the enum throws.
		switch (state)
		{
		case OpenMode.ReadOnly:
			return 0;
		case OpenMode.WriteOnly:
			return 1;
		case OpenMode.ReadWrite:
			return 2;
		default:
			throw new ArgumentOutOfRangeException("state");
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	~DeviceMatcher()
	{
		Dispose(false);
	}

	protected virtual void Dispose(bool disposing)
	{
		// This guard makes repeated Dispose calls harmless. The finalizer path also closes the
		// descriptor, because it is an OS resource rather than a managed object.
		if (_disposed)
		{
			return;
		}
		CloseHandle();
		_disposed = true;
	}

	protected enum OpenMode
	{
		ReadOnly = 0,
		WriteOnly = 1,
		ReadWrite = 2
	}
}
