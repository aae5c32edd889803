/*
 * Drives a device's rumble through one native constant-force effect. SetVibration stores clamped
 * per-motor levels and sets IsDirty. Commit rebuilds the effect through UpdateEffect and then runs
 * the base commit. UpdateEffect releases any earlier effect, creates a new one whose strength
 * comes from motor 0 alone, then downloads it and starts it. StopVibration clears the levels,
 * stops the effect and releases it, and ReleaseFFDevice releases the effect before the base
 * release runs.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.Data;
using Rewired.Platforms;
using Rewired.Interfaces;
using Rewired.HID;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;

internal class ForceFeedbackDevice : DeviceResource, IVibrationDevice {
    public ForceFeedbackDevice(IntPtr deviceRef, ForceFeedbackCapabilities capabilities)
        : base(deviceRef, capabilities) {
    }

    /// <summary>
    /// The effect is rebuilt from the current MotorLevels first, and only then does the base commit
    /// run.
    /// </summary>
    protected override void Commit() {
        UpdateEffect();
        base.Commit();
    }

    /// <summary>
    /// The effect is released while the device handle is still in place, because ReleaseEffect does
    /// nothing once HasDevice is false.
    /// </summary>
    protected override bool ReleaseFFDevice() {
        ReleaseEffect();
        return base.ReleaseFFDevice();
    }

    public void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors) {
        // A bad index or a missing device is silently ignored; for example, motorIndex 2 with
        // MotorCount 2 changes nothing.
        if (motorIndex < 0 || motorIndex >= this.MotorCount) return;
        if (!this.HasDevice) return;
        // stopOtherMotors zeroes every other motor so only the level set here remains.
        if (stopOtherMotors) System.Array.Clear(this.MotorLevels, 0, this.MotorLevels.Length);
        // Levels are kept in 0..1; the change is applied on the next Commit via IsDirty.
        this.MotorLevels[motorIndex] = Rewired.Utils.MathTools.Clamp01(motorLevel);
        this.IsDirty = true;
    }

    public void StopVibration() {
        if (!this.HasDevice || this.MotorCount == 0) return;
        // Levels are cleared before stopping, so any later UpdateEffect builds a zero-magnitude
        // effect.
        System.Array.Clear(this.MotorLevels, 0, this.MotorLevels.Length);
        Stop();
        ReleaseEffect();
    }


    private void UpdateEffect() {
        if (!this.HasDevice) return;
        if(this.MotorCount == 0) return;

        // Releasing first means each update holds at most one native effect handle.
        ReleaseEffect();

        EffectDefinition effect = new EffectDefinition();
        ForceFeedbackConstantForce diEffect = new ForceFeedbackConstantForce();

        effect.Size = (uint)(Marshal.SizeOf(effect)); // structure size

        // The maximum duration keeps the effect running until it is stopped or released.
        effect.Duration = uint.MaxValue;
        // The handle is freed in the finally block once the create call returns.
        GCHandle handle = GCHandle.Alloc(diEffect, GCHandleType.Pinned);
        effect.TypeSpecificParams = handle.AddrOfPinnedObject();


        // Only motor 0 sets the strength. A level of 0.75 becomes 7500; levels are already within
        // 0..1, and the clamp keeps the result in 0..10000.
        diEffect.Magnitude = Rewired.Utils.MathTools.Clamp((int)(this.MotorLevels[0] * 10000.0f), 0, 10000); // DirectInput force range is 0-10000




        try {
            // A nonzero result or a null handle counts as failure. The throw sends control to the
            // catch, which releases the effect and returns, so Download and Start are skipped.
            if ((int)ForceFeedbackInterop.FFDeviceCreateEffect(this.DeviceHandle, NativeConstants.ConstantForceEffectType, ref effect, ref this.EffectHandle) != 0
                    || this.EffectHandle == System.IntPtr.Zero) {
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

        // The effect is played once, with default start flags.
        Start(1, default(EffectStartFlags));
    }

    /// <summary>
    /// Start, Stop, Unload and Download follow one pattern. Each returns false when there is no
    /// device or effect, when the native call fails, or when it throws.
    /// </summary>
    private bool Start(uint iterations, EffectStartFlags flags) {
        if (!this.HasDevice || !this.HasEffect) return false;
        try {
            return ForceFeedbackInterop.FFEffectStart(this.EffectHandle, iterations, flags)
                    == ResultCode.Success;
        } catch {}
        return false;
    }

    private bool Stop() {
        if (!this.HasDevice || !this.HasEffect) return false;
        try {
            return ForceFeedbackInterop.FFEffectStop(this.EffectHandle)
                    == ResultCode.Success;
        } catch {}
        return false;
    }

    private bool Unload() {
        if (!this.HasDevice || !this.HasEffect) return false;
        try {
            return ForceFeedbackInterop.FFEffectUnload(this.EffectHandle)
                    == ResultCode.Success;
        } catch {}
        return false;
    }

    private bool Download() {
        if (!this.HasDevice || !this.HasEffect) return false;
        try {
            return ForceFeedbackInterop.FFEffectDownload(this.EffectHandle)
                    == ResultCode.Success;
        } catch {}
        return false;
    }

    /// <summary>
    /// Unloads, then releases; EffectHandle is cleared even when release fails or throws, so a stale
    /// handle is never reused.
    /// </summary>
    private bool ReleaseEffect() {
        if (!this.HasDevice || !this.HasEffect) return false;
        Unload();
        try {
            return ForceFeedbackInterop.FFDeviceReleaseEffect(this.DeviceHandle, this.EffectHandle)
                    == ResultCode.Success;
        } catch {
        } finally {
            this.EffectHandle = IntPtr.Zero;
        }
        return false;
    }
}
