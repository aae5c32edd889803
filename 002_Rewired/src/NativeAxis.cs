/*
 * Pairs a 24-byte unmanaged buffer with an AxisData. Native code fills the buffer through the
 * IntPtr conversion, then LoadFromNative copies it into the managed fields that the properties
 * expose.
 */
using System;
using System.Runtime.InteropServices;

internal class NativeAxis
{
	private AxisData axis;

	private IntPtr pointer;

	public AxisData Axis => axis;

	public IntPtr Pointer => pointer;

	public int Value => axis.Value;

	public int Minimum => axis.Minimum;

	public int Maximum => axis.Maximum;

	public int Flat => axis.Flat;

	public int Fuzz => axis.Fuzz;

	public int Resolution => axis.Resolution;

	public NativeAxis()
	{
		pointer = Marshal.AllocHGlobal(AxisData.StructSize);
		axis = new AxisData();
	}

	/// <summary>
	/// The finalizer frees the buffer, so a pointer taken from this object must not be used once
	/// the object becomes unreachable.
	/// </summary>
	~NativeAxis()
	{
		if (pointer != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(pointer);
		}
	}

	public void LoadFromNative()
	{
		axis.LoadFromNative(pointer);
	}

	public static implicit operator IntPtr(NativeAxis obj)
	{
		if (obj == null)
		{
			return IntPtr.Zero;
		}
		return obj.Pointer;
	}

	public static implicit operator AxisData(NativeAxis obj)
	{
		if (obj == null)
		{
			return null;
		}
		return obj.axis;
	}
}
