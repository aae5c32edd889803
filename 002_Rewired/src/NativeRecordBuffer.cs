using Rewired.Utils.Classes.Data;

internal class NativeRecordBuffer : NativeBuffer
{
	/// <summary>
	/// Each field is a 2-byte slot at an even offset, and EndOffset 14 is the first byte past
	/// Reserve.
	/// </summary>
	public const int TypeOffset = 0;

	public const int ChannelOffset = 2;

	public const int StatusOffset = 4;

	public const int ValueOffset = 6;

	public const int ExtraOffset = 8;

	public const int FlagsOffset = 10;

	public const int ReserveOffset = 12;

	public const int EndOffset = 14;

	public ushort Type
	{
		get
		{
			return ReadUShort(0);
		}
		set
		{
			Write(value, 0);
		}
	}

	/// <summary>
	/// Channel is the only signed field in this layout.
	/// </summary>
	public short Channel
	{
		get
		{
			return ReadShort(2);
		}
		set
		{
			Write(value, 2);
		}
	}

	public ushort Status
	{
		get
		{
			return ReadUShort(4);
		}
		set
		{
			Write(value, 4);
		}
	}

	public ushort Value
	{
		get
		{
			return ReadUShort(6);
		}
		set
		{
			Write(value, 6);
		}
	}

	public ushort Extra
	{
		get
		{
			return ReadUShort(8);
		}
		set
		{
			Write(value, 8);
		}
	}

	public ushort Flags
	{
		get
		{
			return ReadUShort(10);
		}
		set
		{
			Write(value, 10);
		}
	}

	public ushort Reserve
	{
		get
		{
			return ReadUShort(12);
		}
		set
		{
			Write(value, 12);
		}
	}

	/// <summary>
	/// The buffer size comes from DeviceDescriptorLayouts.DeviceInfoHeader.PointerSizeOffset.
	/// </summary>
	public NativeRecordBuffer()
		: base(DeviceDescriptorLayouts.DeviceInfoHeader.PointerSizeOffset)
	{
	}
}
