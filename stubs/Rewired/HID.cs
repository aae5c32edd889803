// Stand-in for Rewired's core library (Rewired_Core): the HID report types and the custom-driver base the back-ends use.
using System;
using Rewired.Config;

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

        /// <summary>The id of the driver for a device, or -1. No driver ships with this stand-in.</summary>
        public static int FindDriverId(int vendorId, int productId) {
            return -1;
        }

        public static HIDDeviceDriver GetDriver(int driverId, InitArgs args) {
            return null;
        }

        public abstract void ParseInputReport(IntPtr buffer, int length, float timestamp);

        public virtual void Update(UpdateLoopType updateLoop) { }

        public virtual Controller.Extension CreateControllerExtension() {
            return null;
        }

        public virtual void Dispose() { }

        public class InitArgs {
            public readonly UpdateLoopSetting updateLoopSetting;
            public readonly DeviceConnectionType connectionType;
            public readonly Func<OutputReport, bool> writeReport;
            public readonly Action<OutputReport> writeReportAsync;

            public InitArgs(UpdateLoopSetting updateLoopSetting, DeviceConnectionType connectionType, int axisMax, int axisMin,
                int hatCentered, int hatStep, int maxInputReportSize, int maxOutputReportSize,
                Func<OutputReport, bool> writeReport, Action<OutputReport> writeReportAsync) {
                this.updateLoopSetting = updateLoopSetting;
                this.connectionType = connectionType;
                this.writeReport = writeReport;
                this.writeReportAsync = writeReportAsync;
            }
        }
    }
}
