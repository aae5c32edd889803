using UnityEngine;
using System;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.Data;
using Rewired.Platforms;
using Rewired.Platforms.Custom;
using Rewired.ControllerExtensions;
using Rewired.Interfaces;
using Rewired.HID;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;
using Rewired.Utils.Interfaces;

/// <summary>
/// Rumble for one force-feedback device, driven by stored motor levels; only motor 0 reaches the
/// uploaded effect.
/// </summary>
internal class ForceFeedbackDevice : ForceFeedbackDeviceBase, IVibrationDevice {
    public ForceFeedbackDevice(IntPtr deviceRef, ForceFeedbackCapabilities capabilities)
        : base(deviceRef, capabilities) {
    }

    /// <summary>
    /// Rebuild and restart the effect from current motor values before the base commit runs.
    /// </summary>
    protected override void Commit() {
        UpdateEffect();
        base.Commit();
    }

    /// <summary>
    /// The effect must be freed while the device handle is still valid, so it goes before the base
    /// release.
    /// </summary>
    protected override bool ReleaseFFDevice() {
        ReleaseEffect();
        return base.ReleaseFFDevice();
    }

    public void SetVibration(int motorIndex, float motorLevel, bool forceUpdate) {
        if (motorIndex < 0 || motorIndex >= this.motorCount) return;
        if (!this.isForceFeedbackSupported) return;
        // forceUpdate zeroes every other motor so only the level set here remains.
        if (forceUpdate) System.Array.Clear(this.motorValues, 0, this.motorValues.Length);
        // Levels are kept in 0..1; the change is applied on the next Commit via isDirty.
        this.motorValues[motorIndex] = Rewired.Utils.MathTools.Clamp01(motorLevel);
        this.isDirty = true;
    }

    public void StopVibration() {
        if (!this.isForceFeedbackSupported || this.motorCount == 0) return;
        System.Array.Clear(this.motorValues, 0, this.motorValues.Length);
        Stop();
        ReleaseEffect();
    }


    private void UpdateEffect() {
        if (!this.isForceFeedbackSupported) return;
        if(this.motorCount == 0) return;

        // Any previous effect is torn down first, so at most one effect exists per device.
        ReleaseEffect();

        FFEffectDefinition effect = new FFEffectDefinition();
        IntWrapper diEffect = new IntWrapper();

        effect.size = (uint)(Marshal.SizeOf(effect)); // structure size

        // Maximum duration makes the effect run until stopped or released.
        effect.duration = uint.MaxValue;
        // Pinned so the native call can read the payload through a fixed address; freed in finally
        // whatever the outcome.
        GCHandle handle = GCHandle.Alloc(diEffect, GCHandleType.Pinned);
        effect.typeSpecificParams = handle.AddrOfPinnedObject();


        // Level scaled to 0..10000, e.g. 0.5 becomes 5000.
        diEffect.Payload = Rewired.Utils.MathTools.Clamp((int)(this.motorValues[0] * 10000.0f), 0, 10000); // DirectInput force range is 0-10000




        try {
            // A non-zero result or null effect handle counts as failure and leaves no effect
            // behind.
            if ((int)ForceFeedbackNative.FFDeviceCreateEffect(this.deviceInterface, NativeConstants.ConstantUuid96, ref effect, ref this.effectRef) != 0
                    || this.effectRef == System.IntPtr.Zero) {
                throw new System.Exception();
            }
        } catch {
            ReleaseEffect();
            return;
        } finally {
            System.GC.KeepAlive(handle);
            handle.Free();
        }

        Download();

        // One iteration of an effect with maximum duration, so it keeps playing.
        Start(1, default(AccessFlags));
    }

    private bool Start(uint iterations, AccessFlags flags) {
        if (!this.isForceFeedbackSupported || !this.isDeviceCreated) return false;
        try {
            return ForceFeedbackNative.FFEffectStart(this.effectRef, iterations, flags)
                    == ForceFeedbackResult.Ok;
        } catch {}
        return false;
    }

    private bool Stop() {
        if (!this.isForceFeedbackSupported || !this.isDeviceCreated) return false;
        try {
            return ForceFeedbackNative.FFEffectStop(this.effectRef)
                    == ForceFeedbackResult.Ok;
        } catch {}
        return false;
    }

    private bool Unload() {
        if (!this.isForceFeedbackSupported || !this.isDeviceCreated) return false;
        try {
            return ForceFeedbackNative.FFEffectUnload(this.effectRef)
                    == ForceFeedbackResult.Ok;
        } catch {}
        return false;
    }

    private bool Download() {
        if (!this.isForceFeedbackSupported || !this.isDeviceCreated) return false;
        try {
            return ForceFeedbackNative.FFEffectDownload(this.effectRef)
                    == ForceFeedbackResult.Ok;
        } catch {}
        return false;
    }

    /// <summary>
    /// Unloads, then releases; effectRef is cleared even when release fails or throws, so a stale
    /// handle is never reused.
    /// </summary>
    private bool ReleaseEffect() {
        if (!this.isForceFeedbackSupported || !this.isDeviceCreated) return false;
        Unload();
        try {
            return ForceFeedbackNative.FFDeviceReleaseEffect(this.deviceInterface, this.effectRef)
                    == ForceFeedbackResult.Ok;
        } catch {
        } finally {
            this.effectRef = IntPtr.Zero;
        }
        return false;
    }
}
