// Stand-in for Rewired's core library (Rewired_Core): the HID report types and the custom-driver base the back-ends use.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rewired.Config;
using Rewired.Utils.Classes.Data;

namespace Rewired.HID {
    public enum DeviceConnectionType { Unknown = 0, USB = 1, Bluetooth = 2 }

    /// <summary>A report to send to a device: its id and the bytes at buffer.</summary>
    public struct OutputReport {
        public byte reportId;
        public IntPtr buffer;
        public int reportLength;

        public bool IsValid { get { return buffer != IntPtr.Zero && reportLength > 0; } }
    }

    /// <summary>Hands a driver's output reports to the device's writer.</summary>
    public class HidOutputReportHandler : IDisposable {
        public delegate bool WriteReportDelegate(OutputReport report);

        private WriteReportDelegate writer;

        public HidOutputReportHandler(WriteReportDelegate writer) {
            this.writer = writer;
        }

        public void WriteReport(OutputReport report) {
            if (writer != null) writer(report);
        }

        public void Dispose() {
            writer = null;
        }
    }

    public class HIDControllerElement {
        /// <summary>Where an element's value sits in a report and its range.</summary>
        public class HIDInfo {
            public ushort usagePage;
            public ushort usage;
            public int dataIndex;
            public int bitSize;
            public int logicalMin;
            public int logicalMax;
            public int physicalMin;
            public int physicalMax;
            public uint units;
            public uint unitsExp;
        }
    }

    public class HIDAxis {
        public byte reportId;
        public HIDControllerElement.HIDInfo hidInfo;
        public int rawValue;
    }

    public class HIDHat {
        public byte reportId;
        public HIDControllerElement.HIDInfo hidInfo;
        public int rawValue;
    }

    public class HIDButton {
        public bool rawValue;
        public float timestamp;
    }

    public class HIDAccelerometer { }

    public class HIDGyroscope {
        public void Update(UpdateLoopType updateLoop) { }
    }

    public class HIDTouchpad { }
}

namespace Rewired.HID.Drivers {
    /// <summary>A driver that parses a known device's reports itself (enhanced device support).</summary>
    public abstract class HIDDeviceDriver : IDisposable {
        public HIDAxis[] axes = new HIDAxis[0];
        public HIDHat[] hats = new HIDHat[0];
        public HIDButton[] buttons = new HIDButton[0];
        public HIDAccelerometer[] accelerometers = new HIDAccelerometer[0];
        public HIDGyroscope[] gyroscopes = new HIDGyroscope[0];
        public HIDTouchpad[] touchpads = new HIDTouchpad[0];

        public int AxisCount { get { return axes.Length; } }
        public int HatCount { get { return hats.Length; } }
        public int ButtonCount { get { return buttons.Length; } }
        public int AccelerometerCount { get { return accelerometers.Length; } }
        public int GyroscopeCount { get { return gyroscopes.Length; } }
        public int TouchpadCount { get { return touchpads.Length; } }
        public virtual int VibrationMotorCount { get { return 0; } }

        private static readonly List<ReportLayout> layouts = new List<ReportLayout>();

        /// <summary>Gives the device of the layout's vendor and product id a driver.</summary>
        public static void Register(ReportLayout layout) {
            layouts.Add(layout);
        }

        /// <summary>The id of the driver for a device, or -1.</summary>
        public static int FindDriverId(int vendorId, int productId) {
            return layouts.FindIndex(l => l.vendorId == vendorId && l.productId == productId);
        }

        public static HIDDeviceDriver GetDriver(int driverId, InitArgs args) {
            return driverId >= 0 && driverId < layouts.Count ? new ReportLayoutDriver(layouts[driverId], args) : null;
        }

        public abstract void ParseInputReport(IntPtr buffer, int length, float timestamp);

        public virtual void Update(UpdateLoopType updateLoop) { }

        /// <summary>Sets a vibration motor's level, 0 to 1.</summary>
        public virtual void SetVibration(int motor, float level) { }

        public virtual Controller.Extension CreateControllerExtension() {
            return null;
        }

        public virtual void Dispose() { }

        public class InitArgs {
            public readonly Action<OutputReport> writeReportAsync;

            public InitArgs(UpdateLoopSetting updateLoopSetting, DeviceConnectionType connectionType, int axisMax, int axisMin,
                int hatCentered, int hatStep, int maxInputReportSize, int maxOutputReportSize,
                Func<OutputReport, bool> writeReport, Action<OutputReport> writeReportAsync) {
                this.writeReportAsync = writeReportAsync;
            }
        }
    }

    /// <summary>
    /// A device's reports as the host registers them: the report id, a byte per axis (of the logical range axisMin..axisMax
    /// its descriptor gives), a bit per button, a nibble per hat (0 centred, 1 up to 8 clockwise). An output report is the
    /// report id, then a byte per vibration motor.
    /// </summary>
    public class ReportLayout {
        public int vendorId, productId, axes, buttons, hats, motors, axisMin, axisMax = 255;
        public byte reportId;
    }

    /// <summary>The driver of a device whose reports follow a registered layout.</summary>
    public sealed class ReportLayoutDriver : HIDDeviceDriver {
        private readonly ReportLayout layout;
        private readonly Action<OutputReport> write;
        private readonly NativeBuffer output;
        private readonly int buttonIndex, length;

        public ReportLayoutDriver(ReportLayout layout, InitArgs args) {
            this.layout = layout;
            write = args.writeReportAsync;
            axes = new HIDAxis[layout.axes];
            buttons = new HIDButton[layout.buttons];
            hats = new HIDHat[layout.hats];
            buttonIndex = 1 + axes.Length;
            int hatIndex = buttonIndex + (buttons.Length + 7) / 8;
            length = hatIndex + (hats.Length + 1) / 2;
            for (int i = 0; i < axes.Length; i++) axes[i] = new HIDAxis { reportId = layout.reportId, hidInfo = Info(0x30 + i, 1 + i, 8, layout.axisMin, layout.axisMax) };
            for (int i = 0; i < buttons.Length; i++) buttons[i] = new HIDButton();
            for (int i = 0; i < hats.Length; i++) hats[i] = new HIDHat { reportId = layout.reportId, hidInfo = Info(0x39, hatIndex + i / 2, 4, 1, 8) };
            output = new NativeBuffer(1 + layout.motors);
            output[0] = layout.reportId;
        }

        public override int VibrationMotorCount { get { return layout.motors; } }

        private static HIDControllerElement.HIDInfo Info(int usage, int dataIndex, int bitSize, int min, int max) {
            return new HIDControllerElement.HIDInfo { usagePage = 1, usage = (ushort)usage, dataIndex = dataIndex, bitSize = bitSize, logicalMin = min, logicalMax = max };
        }

        /// <summary>Reads a report of the layout's id and length into the raw values; any other report is left alone.</summary>
        public override void ParseInputReport(IntPtr buffer, int length, float timestamp) {
            if (length < this.length || Marshal.ReadByte(buffer) != layout.reportId) return;
            foreach (HIDAxis axis in axes) axis.rawValue = Marshal.ReadByte(buffer, axis.hidInfo.dataIndex);
            for (int i = 0; i < buttons.Length; i++) {
                buttons[i].rawValue = (Marshal.ReadByte(buffer, buttonIndex + i / 8) >> (i % 8) & 1) != 0;
                buttons[i].timestamp = timestamp;
            }
            for (int i = 0; i < hats.Length; i++) hats[i].rawValue = Marshal.ReadByte(buffer, hats[i].hidInfo.dataIndex) >> (i % 2 * 4) & 15;
        }

        /// <summary>Sends an output report with every motor's level.</summary>
        public override void SetVibration(int motor, float level) {
            if (motor < 0 || motor >= layout.motors) return;
            output[1 + motor] = (byte)(Math.Clamp(level, 0f, 1f) * 255);
            write(new OutputReport { reportId = layout.reportId, buffer = output.Pointer, reportLength = output.Length });
        }

        public override void Dispose() {
            output.Dispose();
        }
    }
}
