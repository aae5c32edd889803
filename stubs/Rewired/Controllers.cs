// Stand-in for Rewired's core library (Rewired_Core): the controllers the core keeps.
using System;
using Rewired.Interfaces;

namespace Rewired {
    public abstract class Controller {
        public int id { get; protected set; }
        public string name { get; protected set; }
        public ControllerType type { get; protected set; }
        public Guid deviceInstanceGuid { get; protected set; }

        /// <summary>Extra features of a controller that a driver provides.</summary>
        public class Extension { }
    }

    public class Keyboard : Controller {
        public Keyboard() {
            name = "Keyboard";
            type = ControllerType.Keyboard;
        }

        public bool GetKey(UnityEngine.KeyCode key) {
            return UnityEngine.Input.GetKey(key);
        }

        public bool GetKeyDown(UnityEngine.KeyCode key) {
            return UnityEngine.Input.GetKeyDown(key);
        }
    }

    /// <summary>A joystick a platform back-end reported; its values are the data the back-end fills each frame.</summary>
    public class Joystick : Controller {
        internal readonly IInputManagerJoystickPublic source;
        internal readonly ControllerDataUpdater data;

        internal Joystick(BridgedController controller) {
            source = controller.sourceJoystick;
            id = source.rewiredId;
            name = controller.instanceName;
            type = ControllerType.Joystick;
            deviceInstanceGuid = controller.hw_deviceGuid;
            data = new ControllerDataUpdater(controller.axisCount, controller.buttonCount);
            hardwareInfo = controller;
        }

        /// <summary>What the back-end reported of the device when it connected: ids, element counts, vibration.</summary>
        public BridgedControllerHWInfo hardwareInfo { get; private set; }

        public int axisCount { get { return data.axisCount; } }
        public int buttonCount { get { return data.buttonCount; } }
        public bool hasReceivedInput { get { return data.hasReceivedInput; } }

        public float GetAxis(int index) {
            return data.axisValues[index];
        }

        public bool GetButton(int index) {
            return data.buttonValues[index] || data.buttonPressureValues[index] > 0f;
        }

        public void SetVibration(int motorIndex, float motorLevel) {
            source.SetVibration(motorLevel, motorIndex);
        }

        public void StopVibration() {
            source.StopVibration();
        }
    }
}
