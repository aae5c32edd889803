using Rewired.Utils.Classes.Data;

internal class RumbleEffectBuffer : EffectBuffer
{
	/// <summary>
	/// Adds the strong and weak rumble magnitudes, 2-byte slots at 16 and 18, past the base
	/// EndOffset.
	/// </summary>
	public const int StrongMagnitudeOffset = 16;

	public const int WeakMagnitudeOffset = 18;

	public ushort WeakMagnitude
	{
		get
		{
			return ReadUShort(WeakMagnitudeOffset);
		}
		set
		{
			Write(value, WeakMagnitudeOffset);
		}
	}

	public ushort StrongMagnitude
	{
		get
		{
			return ReadUShort(StrongMagnitudeOffset);
		}
		set
		{
			Write(value, StrongMagnitudeOffset);
		}
	}

	/// <summary>
	/// The base constructor sizes the buffer before Type and Id are written.
	/// </summary>
	public RumbleEffectBuffer()
	{
		Type = DeviceDescriptorLayouts.FfRumble;
		Id = -1;
	}

	public void SetValues(ushort weak, ushort strong)
	{
		WeakMagnitude = weak;
		StrongMagnitude = strong;
	}
}
