/*
 * Declares the managed side of the macOS ForceFeedback and CoreFoundation C interfaces: extern
 * entry points bound by absolute framework path, the enums and sequential structs whose byte
 * layouts those calls read and write, and the interfaces and delegates the rest of the input code
 * uses for devices. The usual flow starts with a device reference from FFCreateDevice, creates and
 * starts effects against it, then stops and releases them before FFReleaseDevice. Each
 * ForceFeedback extern returns a ResultCode that nothing here checks, so callers own both error
 * handling and the lifetime of every IntPtr reference.
 */
using System;
using System.Runtime.InteropServices;
using Rewired;

/// <summary>
/// CFRetain adds one to a CoreFoundation object's reference count and CFRelease removes one, so
/// each retain must be balanced by exactly one release; an extra release frees an object that is
/// still in use.
/// </summary>
internal static class CoreFoundationRetainRelease
{
	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
	internal static extern void CFRelease( IntPtr inObject );

	[DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation")]
	internal static extern IntPtr CFRetain( IntPtr inObject );
}

internal static class ForceFeedbackInterop
{
	/// <summary>
	/// An absolute path makes the loader find the binary only on macOS; elsewhere the first call
	/// into any of these externs throws DllNotFoundException.
	/// </summary>
	private const string ForceFeedbackFrameworkPath = "/System/Library/Frameworks/ForceFeedback.framework/ForceFeedback";

	/// <summary>
	/// On success the native side writes a new device reference into pDeviceReference; every
	/// FFDevice* call takes that reference, and it must reach FFReleaseDevice exactly once.
	/// </summary>
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFCreateDevice( uint hidDevice, [ In, Out ] ref IntPtr pDeviceReference );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFReleaseDevice( IntPtr deviceReference );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFIsForceFeedback( uint hidDevice );

	/// <summary>
	/// The definition is passed by reference, but its pointer fields are raw IntPtrs, so the axes,
	/// direction, envelope and type-specific blocks must sit in unmanaged memory that stays valid
	/// for the whole call.
	/// </summary>
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceCreateEffect( IntPtr deviceReference, IntPtr uuidRef, ref EffectDefinition pEffectDefinition, [ In, Out ] ref IntPtr pEffectReference );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceReleaseEffect( IntPtr deviceReference, IntPtr effectReference );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceEscape( IntPtr deviceReference, IntPtr pFFEffectEscape );

	/// <summary>
	/// pFFState must point at a writable uint; the value written there can be read through
	/// ForceFeedbackStateFlags.
	/// </summary>
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceGetForceFeedbackState( IntPtr deviceReference, IntPtr pFFState );

	/// <summary>
	/// Flags take EffectCommandFlags values, for example StopAll (0x2) to halt every effect on the
	/// device at once.
	/// </summary>
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceSendForceFeedbackCommand( IntPtr deviceReference, EffectCommandFlags flags );

	/// <summary>
	/// pValue is a pointer to caller-owned memory holding the new value, which must stay allocated
	/// until the call returns.
	/// </summary>
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceSetForceFeedbackProperty( IntPtr deviceReference, ForceFeedbackProperty property, IntPtr pValue );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceGetForceFeedbackProperty( IntPtr deviceReference, ForceFeedbackProperty property, IntPtr pValue, IntPtr valueSize );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceSetCooperativeLevel( IntPtr deviceReference, IntPtr taskIdentifier, CooperativeLevelFlags flags );

	/// <summary>
	/// The out struct is copied back whole, which is why its layout must match the native record
	/// byte for byte.
	/// </summary>
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFDeviceGetForceFeedbackCapabilities( IntPtr deviceReference, out ForceFeedbackCapabilities pFFCapabilities );

	//
	// *** Effect Functions ***
	//
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFEffectDownload( IntPtr effectReference );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFEffectGetEffectStatus( IntPtr effectReference, IntPtr pFlags );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFEffectGetParameters( IntPtr effectReference, IntPtr pFFEffect, EffectParameterFlags flags );

	/// <summary>
	/// The flags choose which fields of the pointed-to definition are applied, so Duration | Gain
	/// gives 0x1 | 0x4 = 0x5 and leaves all other fields untouched.
	/// </summary>
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFEffectSetParameters( IntPtr effectReference, IntPtr pFFEffect, EffectParameterFlags flags );

	/// <summary>
	/// iterations is the number of times the effect plays through.
	/// </summary>
	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFEffectStart( IntPtr effectReference, uint iterations, EffectStartFlags flags );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFEffectStop( IntPtr effectReference );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFEffectUnload( IntPtr effectReference );

	[ DllImport( ForceFeedbackFrameworkPath, CallingConvention = CallingConvention.Cdecl ) ]
	[CustomObfuscation(rename=false)]
	public static extern ResultCode FFEffectEscape( IntPtr effectReference, IntPtr pFFEffectEscape );
}

internal enum SteamControllerType : int
{
    None = 0,
    GamePad = 1,
	StreamingGamePad = 2
}

/// <summary>
/// Each state is its own bit, so a value of 0x42 reads as Stopped (0x2) plus PowerOn (0x40). Paired
/// states such as PowerOn and PowerOff are separate bits, and DeviceLost sits in the top bit.
/// </summary>
internal enum ForceFeedbackStateFlags : uint
{
    Empty = 0x1,
    Stopped = 0x2,
    Paused = 0x4,
    ActuatorsOn = 0x10,
    ActuatorsOff = 0x20,
    PowerOn = 0x40,
    PowerOff = 0x80,
    SafetySwitchOn = 0x100,
    SafetySwitchOff = 0x200,
    UserSwitchOn = 0x400,
    UserSwitchOff = 0x800,
    DeviceLost = 0x80000000
}

/// <summary>
/// There is no Flags attribute, but the values are distinct powers of two, so callers combine them
/// by casting and OR-ing, such as Exclusive | Foreground = 0x5.
/// </summary>
internal enum CooperativeLevelFlags : uint
{
    Exclusive = 0x1,
    NonExclusive = 0x2,
    Foreground = 0x4,
    Background = 0x8
}

internal enum ElementInfo : int
{
    Generic = 0,
	Hid = 1,
}

internal enum EffectObjectFlags : uint
{
    ObjectIds = 0x1,
    ObjectOffsets = 0x2
}

/// <summary>
/// Success and Pending are the only values that are not negative, so a test of result &lt; 0
/// catches every Error* member while still treating Pending as not failed.
/// </summary>
internal enum ResultCode : int
{
    Success = 0,
    Pending = 1,
    ErrorDeviceFull = -0x7FFF0001,
    ErrorInvalidParameter = -0x7FFFFFFF,
    ErrorNotSupported = -0x7FFFFFFE,
    ErrorNotAcquired = -0x7FFFFFFD,
    ErrorAlreadyExists = -0x7FFFFFFC,
    ErrorNoFeedback = -0x7FFFFFFB,
    ErrorNoEffect = -0x7FFFFFFA,
    ErrorEffectOutOfRange = -0x7FFFFFF9,
    ErrorDeviceNotFound = -0x7FFFFFF8,
	ErrorTimeout = -0x7FFFFFF7
}

internal enum ForceFeedbackProperty : uint
{
    GainLevel = 0x1,
    AutoCenter = 0x3
}

/// <summary>
/// Dispose comes from IDisposable, so an implementation can be used in a using block; MotorCount is
/// the number of independently driven motors.
/// </summary>
internal interface IForceFeedbackDevice : IDisposable
{
    int MotorCount { get; }
    void Update();
}

internal interface IDeviceReference
{
    IntPtr Handle { get; }
}

/// <summary>
/// Each element kind gets its own method, whereas ElementChangedHandler carries the kind as an int
/// elementType.
/// </summary>
internal interface ElementChangedCallback
{
    void ElementValueChanged_XAxis(IControllerDevice device, int stickIndex, int value);
    void ElementValueChanged_YAxis(IControllerDevice device, int stickIndex, int value);
    void ElementValueChanged_OtherAxis(IControllerDevice device, int stickIndex, int axisIndex, int value);
    void ElementValueChanged_Pov(IControllerDevice device, int stickIndex, int povIndex, int value);
    void ElementValueChanged_Button(IControllerDevice device, int buttonIndex, int value);
}

/// <summary>
/// The interface declares its own Dispose rather than deriving from IDisposable, so callers must
/// call it directly.
/// </summary>
internal interface IHidDevice
{
    uint DeviceService { get; }
    Rewired.HID.DeviceConnectionType ConnectionType { get; }
    string ProductName { get; }
    string ManufacturerName { get; }
    int VendorId { get; }
    int ProductId { get; }
    Guid InstanceGuid { get; }
    Guid ProductGuid { get; }
    Rewired.HID.Drivers.HIDDeviceDriver Driver { get; }
    Rewired.Controller.Extension ControllerExtension { get; }
    string SerialNumber { get; }
    string Transport { get; }
    long VersionNumber { get; }
    ushort PrimaryUsagePage { get; }
    ushort PrimaryUsage { get; }
    long LocationId { get; }

    void Update();
    void Update(Rewired.UpdateLoopType updateLoop);
    void UpdateFinished();
    void StartListening();
    void StopListening();
    void Dispose();
}

internal interface IVibrationDevice
{
    /// <summary>
    /// motorIndex selects one motor and motorLevel its strength; stopOtherMotors asks for every
    /// other motor to be silenced in the same call.
    /// </summary>
    void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors);
    void StopVibration();
}

internal delegate void ElementChangedHandler(IControllerDevice joystick, int elementType, int stickIndex, int elementIndex, int value);

internal delegate void DeviceDetachedHandler();

internal static class ForceFeedbackConstants
{
    public const uint DefaultValue = 0x0;

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct PackedBytes
    {
        private byte _dwDataOffsetInBytes;
        private byte _dwDataSizeInBytes;
        private byte _pWriteDataBuffer;
        private byte _pReadDataBuffer;
    }
}

/// <summary>
/// FFCAPABILITIES, 72 bytes: the versions are NumVersion values read as one uint each, and
/// AxisCount is the number of force-feedback axes (motors).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct ForceFeedbackCapabilities
{
    public uint SpecVersion;
    public uint SupportedEffects;
    public uint EmulatedEffects;
    public uint SubType;
    public uint AxisCount;
    /// <summary>
    /// An inline fixed buffer rather than a pointer keeps the struct blittable: 20 bytes of five
    /// uints, plus these 32, plus 20 more after, make up the 72 bytes.
    /// </summary>
    public fixed byte Axes[32];
    public uint StorageCapacity;
    public uint PlaybackCapacity;
    public uint FirmwareVersion;
    public uint HardwareVersion;
    public uint DriverVersion;
}

[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
internal struct ForceFeedbackEnvelope
{
    /// <summary>
    /// Size holds the struct's own byte length, 20 here for five uints.
    /// </summary>
    public uint Size;
    public uint AttackLevel;
    public uint AttackTime;
    public uint FadeLevel;
    public uint FadeTime;
}

/// <summary>
/// Without a StructLayout attribute a C# struct is still laid out sequentially, so these four
/// 4-byte fields take 16 bytes in order.
/// </summary>
internal struct ForceFeedbackPeriodic
{
    public uint Magnitude;
    public int Offset;
    public uint Phase;
    public uint Period;
}

[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
internal struct ForceFeedbackRampForce
{
    public int Start;
    public int End;
}

[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
internal struct EffectDefinition
{
    public uint Size;
    public uint Flags;
    public uint Duration;
    public uint SamplePeriod;
    public uint Gain;
    public uint TriggerButton;
    public uint TriggerRepeatInterval;
    public uint AxesCount;
    /// <summary>
    /// With default packing on a 64-bit process, the eight uints above take 32 bytes, so this first
    /// pointer lands at offset 32 with no padding.
    /// </summary>
    public IntPtr AxesPointer;
    public IntPtr DirectionPointer;
    public IntPtr EnvelopePointer;
    /// <summary>
    /// This is the byte count of the block at TypeSpecificParams, such as 16 for
    /// ForceFeedbackPeriodic or 8 for ForceFeedbackRampForce.
    /// </summary>
    public uint TypeSpecificParamsSize;
    /// <summary>
    /// After the 4-byte size above, 4 bytes of padding bring this pointer to offset 64; StartDelay
    /// then sits at 72, and the struct rounds up to 80 bytes.
    /// </summary>
    public IntPtr TypeSpecificParams;
    public uint StartDelay;
}

internal enum Direction : int
{
    Negative = -0x1,
    Neutral = 0x0,
    Positive = 0x1
}

/// <summary>
/// Each of the six fields is 4 bytes, so one condition block is 24 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
internal struct ForceFeedbackCondition
{
    public int Offset;
    public int PositiveCoefficient;
    public int NegativeCoefficient;
    public uint PositiveSaturation;
    public uint NegativeSaturation;
    public int DeadBand;
}

internal enum EffectCommandFlags : uint
{
    Reset = 0x1,
    StopAll = 0x2,
    Pause = 0x4,
    Continue = 0x8,
    SetActuatorsOn = 0x10,
    SetActuatorsOff = 0x20
}

internal enum EffectParameterFlags : uint
{
    Duration = 0x1,
    SamplePeriod = 0x2,
    Gain = 0x4,
    TriggerButton = 0x8,
    TriggerRepeatInterval = 0x10,
    Axes = 0x20,
    Direction = 0x40,
    Envelope = 0x80,
    TypeSpecificParams = 0x100,
    StartDelay = 0x200,
    /// <summary>
    /// This is the union of Duration through StartDelay: 0x1 + 0x2 + ... + 0x200 = 0x3FF.
    /// </summary>
    AllParams = 0x3FF,
    Start = 0x20000000,
    NoRestart = 0x40000000,
    NoDownload = 0x80000000,
    /// <summary>
    /// Every bit is set here, including Start to NoDownload and the unnamed bits between 0x400 and
    /// 0x10000000.
    /// </summary>
    AllBits = 0xFFFFFFFF
}

/// <summary>
/// One bit per effect kind, so a capability mask can be tested with (mask &amp; (uint)Sine) != 0,
/// and several kinds combine by OR.
/// </summary>
internal enum EffectTypeFlags : uint
{
    ConstantForce = 0x1,
    RampForce = 0x2,
    Square = 0x4,
    Sine = 0x8,
    Triangle = 0x10,
    SawtoothUp = 0x20,
    SawtoothDown = 0x40,
    Spring = 0x80,
    Damper = 0x100,
    Inertia = 0x200,
    Friction = 0x400,
    CustomForce = 0x800
}
