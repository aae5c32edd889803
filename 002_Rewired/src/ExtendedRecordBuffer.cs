using Rewired.Utils.Classes.Data;

internal class ExtendedRecordBuffer : NativeRecordBuffer
{
	/// <summary>
	/// Adds two more 2-byte slots, at 16 and 18, past the base EndOffset.
	/// </summary>
	public const int SecondaryOffset = 16;

	public const int TertiaryOffset = 18;

	public ushort TertiaryValue
	{
		get
		{
			return ReadUShort(18);
		}
		set
		{
			Write(value, 18);
		}
	}

	public ushort SecondaryValue
	{
		get
		{
			return ReadUShort(16);
		}
		set
		{
			Write(value, 16);
		}
	}

	/// <summary>
	/// The base constructor sizes the buffer before Type and Channel are written.
	/// </summary>
	public ExtendedRecordBuffer()
	{
		Type = 80;
		Channel = -1;
	}

	public void SetValues(ushort tertiary, ushort secondary)
	{
		TertiaryValue = tertiary;
		SecondaryValue = secondary;
	}
}
