// Stand-in for Rewired's core library (Rewired_Core): configuration, hardware maps and the data a platform
// back-end hands to the core.
using System;
using System.Collections.Generic;
using Rewired.Config;
using Rewired.Data.Mapping;
using Rewired.Interfaces;
using LinuxAxisMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_Linux_Base.Axis;
using LinuxButtonMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_Linux_Base.Button;
using OSXAxisMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Axis;
using OSXButtonMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base.Button;
using DriverAxisMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Axis;
using DriverButtonMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base.Button;
using SourceType = Rewired.Data.Mapping.HardwareElementSourceTypeWithHat;
using Rewired.Platforms;

namespace Rewired.Data {
    public class ConfigVars {
        public UpdateLoopSetting updateLoop = UpdateLoopSetting.Update;
        public bool useEnhancedDeviceSupport = true;
        public bool osxStandalone_useEnhancedDeviceSupport = true;
        public bool useNativeMouse;

        public bool GetPlatformVar_useNativeMouse() {
            return useNativeMouse;
        }
    }

    /// <summary>What the input manager of a scene is set up with: settings, players and their default maps.</summary>
    public class UserData {
        public ConfigVars ConfigVars = new ConfigVars();
        public List<string> players = new List<string> { "Player0", "Player1", "Player2", "Player3" };
        public List<ControllerMap> joystickMaps = new List<ControllerMap>();
        public List<ControllerMap> keyboardMaps = new List<ControllerMap>();
    }
}

namespace Rewired.Data.Mapping {
    public class HardwareJoystickMap {
        public abstract class Platform {
            public InputPlatform platform;
        }

        /// <summary>What an axis of the Linux and the macOS map hold besides the axis it reads.</summary>
        public abstract class AxisBase {
            public HardwareElementSourceTypeWithHat sourceType;
            public int sourceButton;
            public Pole buttonAxisContribution;
            public int sourceHat;
            public AxisDirection sourceHatDirection;
            public AxisRange sourceHatRange;
            public bool invert;
        }

        /// <summary>What a button of the Linux and the macOS map hold besides the axis it reads.</summary>
        public abstract class ButtonBase {
            public HardwareElementSourceTypeWithHat sourceType;
            public bool ignoreIfButtonsActive;
            public int[] ignoreIfButtonsActiveButtons = new int[0];
            public bool requireMultipleButtons;
            public int[] requiredButtons = new int[0];
            public int sourceButton;
            public float axisDeadZone;
            public Pole sourceAxisPole;
            public int sourceHat;
            public HatDirection sourceHatDirection;
            public HatType sourceHatType;
        }

        public class Platform_Linux_Base : Platform {
            public Axis[] Axes_orig;
            public Button[] Buttons_orig;

            public class Axis : AxisBase {
                public int sourceAxis;
            }

            public class Button : ButtonBase {
                public int sourceAxis;
            }
        }

        public class Platform_OSX_Base : Platform {
            public Axis[] Axes_orig;
            public Button[] Buttons_orig;

            public class Axis : AxisBase {
                public OSXAxis sourceAxis;
                public int sourceStick;
                public int sourceOtherAxis;
                public bool calibrateAxis;
                public float axisZero;
            }

            public class Button : ButtonBase {
                public int sourceStick;
                public OSXAxis sourceAxis;
                public int sourceOtherAxis;
            }
        }

        public class Platform_Custom : Platform {
            public class Element {
                public HardwareElementSourceTypeWithHat sourceType;
                public int sourceAxis;
                public int sourceButton;
                public float axisDeadZone;
            }

            public class Axis : Element {
                public Pole buttonAxisContribution;
                public bool invert;
            }

            public class Button : Element {
                public Pole sourceAxisPole;
            }
        }

        /// <summary>The map of a joystick that a custom driver reads (enhanced device support).</summary>
        public class Platform_InternalDriver_Base : Platform {
            public Axis[] Axes_orig;
            public Button[] Buttons_orig;

            public class Axis : Platform_Custom.Axis {
                public int sourceHat;
                public AxisDirection sourceHatDirection;
                public AxisRange sourceHatRange;
            }

            public class Button : Platform_Custom.Button {
                public int sourceHat;
                public HatDirection sourceHatDirection;
                public HatType sourceHatType;
            }
        }
    }
}

namespace Rewired {
    public class HardwareMapIdentifier {
        public Guid guid;
    }

    /// <summary>The map handed to the game for a controller; nothing reads it.</summary>
    public class HardwareControllerMap_Game { }

    public class HardwareJoystickMap_InputManager {
        public HardwareMapIdentifier hardwareMapIdentifier = new HardwareMapIdentifier();
        public string controllerName { get; set; }
        public HardwareJoystickMap.Platform map;
        public bool useSystemName;
        public int axisCount;
        public int buttonCount;
        public bool isUnknownController;

        public HardwareControllerMap_Game ToGameHardwareControllerMap() {
            return new HardwareControllerMap_Game();
        }

        /// <summary>
        /// The plain default map: every hardware axis, then each hat as a horizontal and a vertical axis;
        /// every hardware button, then each hat's up, right, down and left as buttons.
        /// </summary>
        internal static HardwareJoystickMap_InputManager CreateDefault(BridgedControllerHWInfo info) {
            var map = new HardwareJoystickMap_InputManager {
                controllerName = "Unknown Controller",
                useSystemName = true,
                isUnknownController = true,
                axisCount = info.hardwareAxisCount + info.hardwareHatCount * 2,
                buttonCount = info.hardwareButtonCount + info.hardwareHatCount * 4
            };
            if (info.inputManagerSource == InputSource.OSX) {
                var osx = new HardwareJoystickMap.Platform_OSX_Base { platform = InputPlatform.MacOSX };
                // The macOS back-end reads elements per stick: all on stick 0, axes X, Y, then the others.
                map.Lay(info, out osx.Axes_orig, out osx.Buttons_orig,
                    i => new OSXAxisMap { sourceType = SourceType.Axis, sourceAxis = i == 0 ? OSXAxis.X : i == 1 ? OSXAxis.Y : OSXAxis.Other, sourceOtherAxis = i - 2 },
                    i => new OSXButtonMap { sourceType = SourceType.Button, sourceButton = i },
                    (h, direction) => new OSXAxisMap { sourceType = SourceType.Hat, sourceHat = h, sourceHatDirection = direction },
                    (h, direction) => new OSXButtonMap { sourceType = SourceType.Hat, sourceHat = h, sourceHatDirection = direction });
                map.map = osx;
            } else if (info.inputManagerSource == InputSource.InternalDriver) {
                var driver = new HardwareJoystickMap.Platform_InternalDriver_Base { platform = InputPlatform.InternalDriver };
                map.Lay(info, out driver.Axes_orig, out driver.Buttons_orig,
                    i => new DriverAxisMap { sourceType = SourceType.Axis, sourceAxis = i },
                    i => new DriverButtonMap { sourceType = SourceType.Button, sourceButton = i },
                    (h, direction) => new DriverAxisMap { sourceType = SourceType.Hat, sourceHat = h, sourceHatDirection = direction },
                    (h, direction) => new DriverButtonMap { sourceType = SourceType.Hat, sourceHat = h, sourceHatDirection = direction });
                map.map = driver;
            } else {
                var linux = new HardwareJoystickMap.Platform_Linux_Base { platform = InputPlatform.Linux };
                map.Lay(info, out linux.Axes_orig, out linux.Buttons_orig,
                    i => new LinuxAxisMap { sourceType = SourceType.Axis, sourceAxis = i },
                    i => new LinuxButtonMap { sourceType = SourceType.Button, sourceButton = i },
                    (h, direction) => new LinuxAxisMap { sourceType = SourceType.Hat, sourceHat = h, sourceHatDirection = direction },
                    (h, direction) => new LinuxButtonMap { sourceType = SourceType.Hat, sourceHat = h, sourceHatDirection = direction });
                map.map = linux;
            }
            return map;
        }

        /// <summary>Fills a platform's map in the default layout.</summary>
        private void Lay<TAxis, TButton>(BridgedControllerHWInfo info, out TAxis[] axes, out TButton[] buttons, Func<int, TAxis> axis, Func<int, TButton> button,
            Func<int, AxisDirection, TAxis> hatAxis, Func<int, HatDirection, TButton> hatButton) {
            axes = new TAxis[axisCount];
            buttons = new TButton[buttonCount];
            for (int i = 0; i < info.hardwareAxisCount; i++) axes[i] = axis(i);
            for (int i = 0; i < info.hardwareButtonCount; i++) buttons[i] = button(i);
            for (int h = 0; h < info.hardwareHatCount; h++) {
                axes[info.hardwareAxisCount + h * 2] = hatAxis(h, AxisDirection.Horizontal);
                axes[info.hardwareAxisCount + h * 2 + 1] = hatAxis(h, AxisDirection.Vertical);
                for (int d = 0; d < 4; d++) buttons[info.hardwareButtonCount + h * 4 + d] = hatButton(h, (HatDirection)(d * 2));
            }
        }
    }

    public class BridgedControllerHWInfo {
        public InputSource inputManagerSource;
        public InputSource inputSource;
        public ControlDeviceType deviceType;
        public string hardwareIdentifier;
        public int hardwareAxisCount;
        public int hardwareButtonCount;
        public int hardwareHatCount;
        public string hw_productName;
        public string hw_manufacturer;
        public string hw_serialNumber;
        public Guid hw_deviceGuid;
        public int hw_productId;
        public int hw_vendorId;
        public int hw_version;
        public PidVid hw_pidVid;
        public bool hw_isBluetoothDevice;
        public string hw_bluetoothDeviceName;
        public string hw_systemDeviceName;
        public bool hw_supportsVibration;
        public int hw_localVibrationMotorCount;
    }

    public class BridgedController : BridgedControllerHWInfo {
        public IInputManagerJoystickPublic sourceJoystick;
        public HardwareControllerMap_Game gameHardwareMap;
        public string instanceName;
        public string productName;
        public int axisCount;
        public int buttonCount;
        public bool[] isButtonPressureSensitive;
        public bool isXInputDevice;
        public UnknownControllerHat[] unknownControllerHats;
        public Guid controllerTypeGuid;
        public Controller.Extension controllerExtension;
    }

    public class UnknownControllerHat {
        public readonly HatButtons buttons;

        public UnknownControllerHat(HatButtons buttons) {
            this.buttons = buttons;
        }

        public class HatButtons {
            public readonly int[] buttons;

            public HatButtons(int[] buttons) {
                this.buttons = buttons;
            }
        }
    }

    /// <summary>What a back-end fills for one joystick each frame.</summary>
    public class ControllerDataUpdater {
        public int axisCount;
        public int buttonCount;
        public float[] axisValues;
        public bool[] axisHasBeenPressedOSXLinux;
        public bool[] buttonValues;
        public float[] buttonPressureValues;
        public bool hasReceivedInput { get; set; }

        public ControllerDataUpdater(int axisCount, int buttonCount) {
            this.axisCount = axisCount;
            this.buttonCount = buttonCount;
            axisValues = new float[axisCount];
            axisHasBeenPressedOSXLinux = new bool[axisCount];
            buttonValues = new bool[buttonCount];
            buttonPressureValues = new float[buttonCount];
        }
    }

    public class ControllerDisconnectedEventArgs : EventArgs {
        public readonly int rewiredId;

        public ControllerDisconnectedEventArgs(int rewiredId) {
            this.rewiredId = rewiredId;
        }
    }

    public class UpdateControllerInfoEventArgs : EventArgs {
        public readonly IInputManagerJoystickPublic joystick;

        public UpdateControllerInfoEventArgs(IInputManagerJoystickPublic joystick) {
            this.joystick = joystick;
        }
    }

    /// <summary>A product id and vendor id pair, product first.</summary>
    public struct PidVid {
        public ushort productId;
        public ushort vendorId;

        public PidVid(ushort productId, ushort vendorId) {
            this.productId = productId;
            this.vendorId = vendorId;
        }

        /// <summary>The HID product Guid: vendor and product in the first four bytes, "PIDVID" after them.</summary>
        public Guid ToProductGuid() {
            return Utils.MiscTools.CreateHIDProductGuid(vendorId, productId);
        }

        public override string ToString() {
            return string.Format("{0:x4}:{1:x4}", vendorId, productId);
        }
    }

    /// <summary>
    /// A data set kept once per update loop; Current is the one of the loop running now. The core runs the one
    /// loop, Update, so there is one set.
    /// </summary>
    public abstract class UpdateLoopDataSet<T> {
        protected UpdateLoopDataSet(UpdateLoopSetting setting, Func<T> create) {
            Current = create();
        }

        public T Current { get; private set; }

        public void SetUpdateLoop(UpdateLoopType updateLoop) { }
    }

    public class ButtonLoopSet : UpdateLoopDataSet<ButtonLoopSet.ButtonData> {
        public ButtonLoopSet(UpdateLoopSetting setting, int count) : base(setting, () => new ButtonData(count)) { }

        public void SetValue(int index, bool value, float time) {
            Current.SetValue(index, value);
        }

        public class ButtonData {
            public bool[] effectiveValue;
            public bool[] wasTrueThisFrame;

            public ButtonData(int count) {
                effectiveValue = new bool[count];
                wasTrueThisFrame = new bool[count];
            }

            public void SetValue(int index, bool value) {
                effectiveValue[index] = value;
                if (value) wasTrueThisFrame[index] = true;
            }

            public void ClearWasTrueThisFrame() {
                Array.Clear(wasTrueThisFrame, 0, wasTrueThisFrame.Length);
            }
        }
    }
}
