/*
 * Drives the rumble motors of a force-feedback device by writing motor bytes into a small native
 * report buffer and issuing escape commands through ForceFeedbackInterop. Callers set per-motor
 * levels clamped to 0..1 and mark the device dirty. Commit turns the first two levels into bytes
 * and enqueues a MotorPair, which the message queue hands to ProcessMessage to send. Update
 * commits again every 1.5 seconds of unscaled time while any motor is on, and ProcessMessage
 * resends Init once the 5-second real-time keep-alive has passed. Every native write takes
 * syncRoot, so queue callbacks and direct calls take turns on the shared buffers.
 */
using System;
using System.Runtime.InteropServices;

using Rewired;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;
using Rewired.Utils.Classes.Utility;

internal class HidRumbleDevice : DeviceResource, IVibrationDevice
{
    /// <summary>
    /// The report holds one byte per motor, and the unqueued write loop stops at this length, so
    /// levels beyond the second motor are never sent.
    /// </summary>
    private const int ReportLength = 2;

    private const uint SingleByteInputLength = 1u;
    private const uint ReportInputLength = 2u;

    private const uint WriteCommandValue = 1u;
    private const uint InitCommandValue = 0;

    private const float ResendInterval = 1.5f; // interval in seconds after which active vibration is sent again
    private const float KeepAliveInterval = 5f; // host connection keep alive interval in seconds

    private const int VibrationEnabled = 1; // enables vibration
    private const int MessageQueueSize = 60; // number of messages to queue

    /// <summary>
    /// GetInputLength maps these commands to report byte counts: Init 1, Write 2, SendByte 1, Halt
    /// 0. SendByte's numeric value is 2, but its input length is 1.
    /// </summary>
    private enum OutputCommand : uint
    {
        Init = InitCommandValue,
        Write = WriteCommandValue,
        SendByte = ReportInputLength,
        Halt = 3u,
    }

    private enum SlotIndex : byte
    {
        Slot0,
        Slot1,
        Slot2,
        Slot3,
        Slot4,
        Slot5,
        Slot6,
        Slot7,
        Slot8,
        Slot9,
        Slot10,
        Slot11,
    }

    /// <summary>
    /// Holds levels already scaled to 0..255, so the queue carries bytes rather than floats.
    /// </summary>
    private struct MotorPair
    {
        public byte LowMotor;
        public byte HighMotor;
        public MotorPair(byte lowMotor, byte highMotor)
        {
            LowMotor = lowMotor;
            HighMotor = highMotor;
        }
    }

    /// <summary>
    /// Compared against ReInput.unscaledTime, while nextKeepAliveTime uses ReInput.realTime.
    /// </summary>
    private float nextResendTime;
    private float nextKeepAliveTime;
    private object syncRoot;
    private NativeBuffer requestBuffer;
    private NativeBuffer reportBuffer;
    private ThreadedMessageQueue<MotorPair> messageQueue;
    private bool isDisposed;

    public unsafe HidRumbleDevice(IntPtr deviceRef, ForceFeedbackCapabilities capabilities)
        : base(deviceRef, capabilities)
    {
        try
        {
            this.syncRoot = new object();
            this.reportBuffer = new NativeBuffer(ReportLength);
            // The escape struct lives in native memory and points at the report buffer, so
            // SendCommand only has to update its length and command fields before each call.
            this.requestBuffer = new NativeBuffer(Marshal.SizeOf(typeof(ForceFeedbackEscape)));

            ForceFeedbackEscape* ptrStruct = (ForceFeedbackEscape*)requestBuffer.Pointer;
            ptrStruct->Size = (uint)Marshal.SizeOf(typeof(ForceFeedbackEscape));
            ptrStruct->InputBuffer = (IntPtr)reportBuffer; // assign native report data pointer of managed buffer to DataPtr of struct

            // Sends Init with byte 0 set to 1 before the queue exists, so no queued Write can
            // precede it.
            this.InitializeOutput();

            this.nextKeepAliveTime = ReInput.realTime + KeepAliveInterval;
            // ProcessMessage is the handler for each enqueued MotorPair.
            this.messageQueue = new ThreadedMessageQueue<MotorPair>(1, MessageQueueSize, 0, false, this.ProcessMessage);
        }
        catch (Exception) { throw; }
    }

    /// <summary>
    /// Only stores levels and sets IsDirty; nothing reaches the device until Commit runs.
    /// </summary>
    public void SetMotorLevels(float leftSpeed, float rightSpeed)
    {
        if (HasDevice && this.MotorCount != 0)
        {
            if (this.MotorCount >= 1)
            {
                this.MotorLevels[0] = MathTools.Clamp01(leftSpeed);
            }

            if (this.MotorCount > 1)
            {
                this.MotorLevels[1] = MathTools.Clamp01(rightSpeed);
            }

            this.IsDirty = true;
        }
    }

    /// <summary>
    /// Overwrites only byte 0 and sends SendByte, which declares an input length of 1.
    /// </summary>
    public void SendReport(byte enableVibration)
    {
        if (!HasDevice)
        {
            return;
        }

        lock (this.syncRoot)
        {
            this.reportBuffer.Write(enableVibration, 0);
            this.SendCommand(OutputCommand.SendByte);
        }
    }

    public void SendStopCommand()
    {
        if (!HasDevice)
        {
            return;
        }

        lock (this.syncRoot)
        {
            this.SendCommand(OutputCommand.Halt);
        }
    }

    public override void Update()
    {
        base.Update();
        this.RefreshVibration();
    }

    /// <summary>
    /// Uses the queued path, so the device write happens in ProcessMessage rather than here.
    /// </summary>
    protected override void Commit()
    {
        this.WriteVibration();
        base.Commit();
    }

    /// <summary>
    /// An index outside 0..MotorCount-1 is ignored. With stopOtherMotors, all levels are zeroed
    /// first, so only this motor stays on.
    /// </summary>
    public void SetVibration(int index, float speed, bool stopOtherMotors)
    {
        if (HasDevice && index >= 0 && index < this.MotorCount)
        {
            if (stopOtherMotors)
            {
                Array.Clear(this.MotorLevels, 0, this.MotorLevels.Length);
            }

            this.MotorLevels[index] = MathTools.Clamp01(speed);
            this.IsDirty = true;
        }
    }

    /// <summary>
    /// Zeroes the levels and sends them through the queued Commit path.
    /// </summary>
    public void StopVibration()
    {
        if (HasDevice && this.MotorCount != 0)
        {
            Array.Clear(this.MotorLevels, 0, this.MotorLevels.Length);
            this.Commit();
        }
    }

    /// <summary>
    /// Zeroes the levels and writes them at once, bypassing the queue. Dispose relies on this after
    /// the queue is gone.
    /// </summary>
    public void ApplyVibration()
    {
        if (HasDevice)
        {
            if (this.MotorCount == 0)
            {
                return;
            }
            Array.Clear(this.MotorLevels, 0, this.MotorLevels.Length);
            lock (this.syncRoot)
            {
                base.Commit();
                this.WriteVibration(false);
            }
        }
    }

    private void WriteVibration(bool queued = true)
    {
        if (!HasDevice || this.MotorCount == 0)
        {
            return;
        }

        if (!queued)
        {
            lock (this.syncRoot)
            {
                this.InitializeOutput();

                // InitializeOutput has just set byte 0 to 1, and this loop then overwrites it with
                // the first motor's level.
                for (int i = 0; i < reportBuffer.Length && i < this.MotorLevels.Length; i++)
                {
                    // Example: a level of 0.5 gives 127.5, which truncates to 127, and 1.0 gives
                    // 255. The clamp bounds the result to a byte.
                    reportBuffer.Write((byte)MathTools.Clamp((int)(this.MotorLevels[i] * 255), 0, 255), i);
                }

                this.SendCommand(OutputCommand.Write);
            }
        }
        else
        {
            float lowMotor = this.MotorCount > 0 ? this.MotorLevels[0] : 0.0f;
            float highMotor = this.MotorCount > 1 ? this.MotorLevels[1] : 0.0f;
            MotorPair motorPair = new MotorPair((byte)MathTools.Clamp((int)(lowMotor * 255), 0, 255), (byte)MathTools.Clamp((int)(highMotor * 255), 0, 255));
            this.messageQueue.Enqueue(motorPair);
        }

        // Both paths push back the resend deadline, so RefreshVibration waits 1.5 seconds after
        // any write.
        this.nextResendTime = ReInput.unscaledTime + ResendInterval;
    }

    private void InitializeOutput()
    {
        lock (this.syncRoot)
        {
            reportBuffer[0] = VibrationEnabled; // enables vibration
            this.SendCommand(OutputCommand.Init);
        }
    }

    private void RefreshVibration()
    {
        if (!HasDevice || this.MotorCount == 0)
        {
            return;
        }

        bool active = false;

        // A motor counts as active only when its level is above zero and not approximately zero.
        for (int i = 0; i < MotorLevels.Length; i++)
        {
            if (MotorLevels[i] < 0 || MathTools.Approximately(MotorLevels[i], 0))
            {
                continue;
            }

            active = true;
        }

        // Example: a write at t=10 sets the deadline to 11.5, and an Update at 11.5 with a motor
        // still on commits again. Levels that are all zero are never resent.
        if (active && ReInput.unscaledTime >= this.nextResendTime)
        {
            Commit();
        }
    }

    private uint GetInputLength(OutputCommand outputType)
    {
        switch (outputType)
        {
            // Init breaks out of the switch and falls to the final return, giving 1 byte.
            case OutputCommand.Init:
                {
                    break;
                }
            case OutputCommand.Write:
                {
                    return ReportInputLength;
                }
            case OutputCommand.SendByte:
                {
                    return SingleByteInputLength;
                }
            case OutputCommand.Halt:
                {
                    return 0u;
                }
            default:
                {
                    throw new ArgumentOutOfRangeException("outputType");
                }
        }

        return SingleByteInputLength;
    }

    private void ProcessMessage(MotorPair message)
    {
        lock (this.syncRoot)
        {
            float now = ReInput.realTime;

            // The keep-alive is only checked when a message arrives, so an idle device gets no
            // Init. Init's byte 0 is overwritten just below.
            if (now >= this.nextKeepAliveTime)
            {
                InitializeOutput();
                this.nextKeepAliveTime = now + KeepAliveInterval;
            }

            reportBuffer[0] = message.LowMotor;
            reportBuffer[1] = message.HighMotor;

            SendCommand(OutputCommand.Write);
        }
    }

    private unsafe void SendCommand(OutputCommand outputType)
    {
        if (!HasDevice)
        {
            return;
        }

        // C# locks are reentrant, so the nested locks from InitializeOutput and ProcessMessage do
        // not block here.
        lock (this.syncRoot)
        {
            ForceFeedbackEscape* ptrStruct = (ForceFeedbackEscape*)requestBuffer.Pointer;
            ptrStruct->InputBufferLength = GetInputLength(outputType);
            ptrStruct->Command = (uint)outputType;

            // Any exception from the native call is discarded, so a failed send is dropped and the
            // caller continues.
            try
            {
                ForceFeedbackInterop.FFDeviceEscape(this.DeviceHandle, (IntPtr)this.requestBuffer);
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Skips managed cleanup: the queue and buffers are left alone, and only the flag and the base
    /// class are handled.
    /// </summary>
    ~HidRumbleDevice()
    {
        this.Dispose(false);
    }

    protected override void Dispose(bool disposeManaged)
    {
        if (isDisposed)
        {
            return;
        }

        if (disposeManaged)
        {
            // The queue is disposed before the direct zero write and before the buffers are freed,
            // because its handler writes into those buffers.
            if (this.messageQueue != null)
            {
                this.messageQueue.Dispose();
            }

            this.ApplyVibration();
            lock (this.syncRoot)
            {
                if (this.reportBuffer != null)
                {
                    this.reportBuffer.Dispose();
                }

                if (this.requestBuffer != null)
                {
                    this.requestBuffer.Dispose();
                }
            }
        }

        // Set before calling the base class, so a second Dispose returns at the guard above.
        this.isDisposed = true;
        base.Dispose(disposeManaged);
    }
}
