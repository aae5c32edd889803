/// <summary>
/// Wraps a native force-feedback device handle, keeping one level per motor and a dirty flag that
/// Update checks before calling Commit. Disposal or finalization releases the device once.
/// </summary>
internal abstract class DeviceResource : System.IDisposable, IForceFeedbackDevice
{
protected nint DeviceHandle;

protected ForceFeedbackCapabilities Capabilities;

protected nint EffectHandle;

protected float[] MotorLevels;

protected bool IsDirty;

private bool disposed;

protected bool HasDevice
{
get
{
return DeviceHandle != System.IntPtr.Zero;
}
}

protected bool HasEffect
{
get
{
return EffectHandle != System.IntPtr.Zero;
}
}

public int MotorCount
{
get
{
return (int)Capabilities.AxisCount;
}
}

public DeviceResource(nint deviceRef, ForceFeedbackCapabilities capabilities)
{
DeviceHandle = deviceRef;
Capabilities = capabilities;
// MotorCount and this array share the capabilities' axis count.
MotorLevels = new float[(int)capabilities.AxisCount];
}

public virtual void Update()
{
if (IsDirty)
{
Commit();
}
}

protected virtual void Commit()
{
IsDirty = false;
}

protected virtual bool ReleaseFFDevice()
{
bool result;
try
{
result = ForceFeedbackInterop.FFReleaseDevice(DeviceHandle) == ResultCode.Success;
}
catch
{
return false;
}
finally
{
// Runs even if the release call throws, so HasDevice is false afterward.
DeviceHandle = (nint)0;
}
return result;
}

public void Dispose()
{
Dispose(true);
System.GC.SuppressFinalize(this);
}

~DeviceResource()
{
Dispose(false);
}

protected virtual void Dispose(bool disposing)
{
// Makes repeated Dispose calls, or a later finalizer, release the device only once.
if (!disposed)
{
ReleaseFFDevice();
disposed = true;
}
}
}
