/*
 * Holds one axis's six 32-bit readings: value, minimum, maximum, fuzz, flat and resolution. They
 * can be set from arguments, read from a native 24-byte block, or converted implicitly from a
 * descriptor layout struct.
 */
using System;
using System.Runtime.InteropServices;

internal class AxisData
{
	public const int StructSize = 24;

	public int Value;

	public int Minimum;

	public int Maximum;

	public int Fuzz;

	public int Flat;

	public int Resolution;

	public AxisData()
	{
	}

	public AxisData(int value, int minimum, int maximum, int fuzz, int flat, int resolution)
	{
		Value = value;
		Minimum = minimum;
		Maximum = maximum;
		Fuzz = fuzz;
		Flat = flat;
		Resolution = resolution;
	}

	public AxisData(IntPtr ptr)
	{
		LoadFromNative(ptr);
	}

	/// <summary>
	/// Reads six consecutive Int32 values at offsets 0 to 20, in field order. The source must point
	/// to at least StructSize (24) readable bytes.
	/// </summary>
	public void LoadFromNative(IntPtr source)
	{
		Value = Marshal.ReadInt32(source);
		Minimum = Marshal.ReadInt32(source, 4);
		Maximum = Marshal.ReadInt32(source, 8);
		Fuzz = Marshal.ReadInt32(source, 12);
		Flat = Marshal.ReadInt32(source, 16);
		Resolution = Marshal.ReadInt32(source, 20);
	}

	public static AxisData FromNative(IntPtr source)
	{
		return new AxisData(source);
	}

	public static implicit operator AxisData(DeviceDescriptorLayouts.InputAbsInfo absInfo)
	{
		return new AxisData(absInfo.Value, absInfo.Minimum, absInfo.Maximum, absInfo.Fuzz, absInfo.Flat, absInfo.Resolution);
	}
}
