// Stand-in for Rewired's core library (Rewired_Core): the types a platform back-end derives from or implements.
using System;
using System.Collections.Generic;
using Rewired.Data;
using Rewired.Interfaces;

namespace Rewired {
    /// <summary>What a back-end's Main hands to the core: it creates the platform's input manager and its tool.</summary>
    public abstract class PlatformInitializer {
        public abstract object Initialize(ConfigVars configVars);

        public abstract IElementIdentifierTool CreateTool(string inputSourceString);
    }

    /// <summary>A platform's native input manager; the core calls it every frame and listens to its events.</summary>
    public abstract class PlatformInputManager {
        protected internal Action _SystemDeviceConnectedEvent;
        protected internal Action _SystemDeviceDisconnectedEvent;
        protected internal Action<UpdateControllerInfoEventArgs> _UpdateControllerInfoEvent;
        protected internal Action<BridgedController> _DeviceConnectedEvent;
        protected internal Action<ControllerDisconnectedEventArgs> _DeviceDisconnectedEvent;

        public event Action SystemDeviceConnectedEvent {
            add { _SystemDeviceConnectedEvent += value; }
            remove { _SystemDeviceConnectedEvent -= value; }
        }

        public event Action SystemDeviceDisconnectedEvent {
            add { _SystemDeviceDisconnectedEvent += value; }
            remove { _SystemDeviceDisconnectedEvent -= value; }
        }

        public abstract int deviceCount { get; }
        public abstract PlatformInputManager primaryInputManager { get; }
        public abstract IInputSource inputSource { get; }
        public abstract InputSource inputSourceType { get; }
        public abstract void Initialize();
        public abstract void Update(UpdateLoopType updateLoop);
        public abstract void OnDestroy();
        public abstract Action<int, ControllerDataUpdater> GetInputDataUpdateDelegate();
        public abstract void UpdateControllerData(int inputManagerId, ControllerDataUpdater data);
        public abstract void SystemDeviceConnected();
        public abstract void SystemDeviceDisconnected();
        public abstract void SetUnityJoystickId(int joystickId, int unityJoystickId);
        public abstract IUnifiedMouseSource GetUnifiedMouseSource();
        public abstract IUnifiedKeyboardSource GetUnifiedKeyboardSource();
    }
}

namespace Rewired.Interfaces {
    public interface IInputSource {
        event Action DeviceChangedEvent;
        void SystemDeviceConnected();
        void SystemDeviceDisconnected();
        void Update();
        void UpdateDevices(UpdateLoopType updateLoop);
        void UpdateFinished();
        IList<T> GetJoysticks<T>() where T : class;
    }

    public interface IInputManagerJoystickPublic {
        int rewiredId { get; set; }
        int inputManagerId { get; set; }
        string name { get; }
        long? systemId { get; }
        int unityId { get; }
        Guid instanceGuid { get; }
        Guid persistentGuid { get; }
        Controller.Extension extension { get; }
        void SetVibration(float amount, int motorIndex);
        void StopVibration();
    }

    public interface IInputManagerJoystick : IInputManagerJoystickPublic {
        void Update();
        void FillData(ControllerDataUpdater data);
        BridgedController ToBridgedController();
        ControllerDisconnectedEventArgs ToControllerDisconnectedEventArgs();
    }

    public interface IUnifiedMouseSource { }

    public interface IUnifiedKeyboardSource { }

    /// <summary>A developer tool that prints a device's elements into a text box.</summary>
    public interface IElementIdentifierTool {
        void Initialize(Internal.GUIText guiText);
        void Start();
        void Update();
        void OnDestroy();
    }
}

namespace Rewired.Internal {
    public class GUIText {
        public string text { get; set; }
    }
}
