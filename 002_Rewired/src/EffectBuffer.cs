using Rewired.Utils.Classes.Data;

internal class EffectBuffer : NativeBuffer
{
	/// <summary>
	/// Each field is a 2-byte slot at an even offset, and EndOffset 14 is the first byte past
	/// ReplayDelay.
	/// </summary>
	public const int TypeOffset = 0;

	public const int IdOffset = 2;

	public const int DirectionOffset = 4;

	public const int TriggerButtonOffset = 6;

	public const int TriggerIntervalOffset = 8;

	public const int ReplayLengthOffset = 10;

	public const int ReplayDelayOffset = 12;

	public const int EndOffset = 14;

	public ushort Type
	{
		get
		{
			return ReadUShort(TypeOffset);
		}
		set
		{
			Write(value, TypeOffset);
		}
	}

	/// <summary>
	/// Id is the only signed field in this layout.
	/// </summary>
	public short Id
	{
		get
		{
			return ReadShort(IdOffset);
		}
		set
		{
			Write(value, IdOffset);
		}
	}

	public ushort Direction
	{
		get
		{
			return ReadUShort(DirectionOffset);
		}
		set
		{
			Write(value, DirectionOffset);
		}
	}

	public ushort TriggerButton
	{
		get
		{
			return ReadUShort(TriggerButtonOffset);
		}
		set
		{
			Write(value, TriggerButtonOffset);
		}
	}

	public ushort TriggerInterval
	{
		get
		{
			return ReadUShort(TriggerIntervalOffset);
		}
		set
		{
			Write(value, TriggerIntervalOffset);
		}
	}

	public ushort ReplayLength
	{
		get
		{
			return ReadUShort(ReplayLengthOffset);
		}
		set
		{
			Write(value, ReplayLengthOffset);
		}
	}

	public ushort ReplayDelay
	{
		get
		{
			return ReadUShort(ReplayDelayOffset);
		}
		set
		{
			Write(value, ReplayDelayOffset);
		}
	}

	/// <summary>
	/// The buffer size comes from DeviceDescriptorLayouts.FfEffect.Size.
	/// </summary>
	public EffectBuffer()
		: base(DeviceDescriptorLayouts.FfEffect.Size)
	{
	}
}
