// Stand-in for Rewired's core library (Rewired_Core): ReInput starts the platform's joystick back-end by name,
// updates it every frame, pulls each joystick's data from it and raises the controller events.
using System;
using System.Collections.Generic;
using System.Reflection;
using Rewired.Data;
using Rewired.Interfaces;
using Rewired.Platforms;
using Rewired.Utils;

namespace Rewired {
    public static class ReInput {
        public const int SystemPlayerId = 9999999;
        private static PlatformInitializer initializer;
        private static PlatformInputManager manager;
        private static int nextJoystickId;
        private static readonly ControllerHelper _controllers = new ControllerHelper();
        private static readonly TimeHelper _time = new TimeHelper();
        private static readonly PlayerHelper _players = new PlayerHelper();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static bool isReady { get; private set; }
        public static UserData UserData { get; private set; } = new UserData();
        public static ConfigVars configVars { get { return UserData.ConfigVars; } }
        public static float realTime { get { return UnityEngine.Time.realtimeSinceStartup; } }
        public static float unscaledTime { get { return UnityEngine.Time.unscaledTime; } }
        public static TimeHelper time { get { return _time; } }
        public static uint absFrame { get; private set; }
        public static bool isEditor { get { return false; } }
        public static Platform currentPlatform { get { return UnityTools.platform; } }
        public static UpdateLoopType currentUpdateLoop { get; private set; }
        public static PlatformInputManager primaryInputManager { get { return manager; } }
        public static ControllerHelper controllers { get { return _controllers; } }
        public static PlayerHelper players { get { return _players; } }

        /// <summary>Starts Rewired: loads the platform's back-end by name and lets it enumerate its joysticks.</summary>
        public static void Initialize(UserData userData) {
            if (isReady) return;
            UserData = userData ?? new UserData();
            isReady = true;
            for (int i = 0; i < UserData.players.Count; i++) _players.players.Add(new Player(i, UserData.players[i]));
            _players.systemPlayer = new Player(SystemPlayerId, "System");
            if (_players.playerCount > 0) _players.players[0].controllers.AddController(ControllerType.Keyboard, 0, false);
            initializer = LoadPlatformInitializer();
            manager = initializer != null ? initializer.Initialize(UserData.ConfigVars) as PlatformInputManager : null;
            if (manager == null) {
                Logger.LogWarning("No native input manager for platform " + currentPlatform + ".");
                return;
            }
            manager._DeviceConnectedEvent = OnDeviceConnected;
            manager._DeviceDisconnectedEvent = OnDeviceDisconnected;
            manager.Initialize();
        }

        /// <summary>One frame: updates the back-end, then fills every joystick's data from it.</summary>
        public static void Update() {
            if (!isReady) return;
            absFrame++;
            // This stub always runs the Update loop only, while Rewired can also update input in
            // FixedUpdate and OnGUI when its settings enable those loops.
            currentUpdateLoop = UpdateLoopType.Update;
            if (manager == null) return;
            manager.Update(currentUpdateLoop);
            Action<int, ControllerDataUpdater> fill = manager.GetInputDataUpdateDelegate();
            foreach (Joystick joystick in _controllers.Joysticks) fill(joystick.source.inputManagerId, joystick.data);
            foreach (Player player in _players.AllPlayers) player.Update();
        }

        public static void Shutdown() {
            if (manager != null) manager.OnDestroy();
            manager = null;
            initializer = null;
            _controllers.joysticks.Clear();
            _players.players.Clear();
            nextJoystickId = 0;
            isReady = false;
        }

        /// <summary>The developer tool of the running platform's back-end.</summary>
        public static IElementIdentifierTool CreateElementIdentifierTool() {
            return initializer != null ? initializer.CreateTool(currentPlatform.ToString()) : null;
        }

        public static HardwareJoystickMap_InputManager GetHardwareJoystickMap_InputManager(BridgedControllerHWInfo info) {
            return HardwareJoystickMap_InputManager.CreateDefault(info);
        }

        public static int GetNewJoystickId() {
            return nextJoystickId++;
        }

        private static PlatformInitializer LoadPlatformInitializer() {
            string assemblyName, typeName;
            switch (currentPlatform) {
                case Platform.Linux: assemblyName = "Rewired_Linux"; typeName = "Rewired.Utils.Platforms.Linux.Main"; break;
                case Platform.OSX: assemblyName = "Rewired_OSX"; typeName = "Rewired.Utils.Platforms.OSX.Main"; break;
                default: return null;
            }
            try {
                Type main = Assembly.Load(assemblyName).GetType(typeName, true);
                return (PlatformInitializer)main.GetMethod("GetPlatformInitializer").Invoke(null, null);
            } catch (Exception ex) {
                Logger.LogWarning("Unable to load " + assemblyName + ": " + ex.Message);
                return null;
            }
        }

        private static void OnDeviceConnected(BridgedController controller) {
            var joystick = new Joystick(controller);
            _controllers.joysticks.Add(joystick);
            Player free = _players.players.Find(p => p.controllers.joystickCount == 0);
            if (free != null) free.controllers.AddController(ControllerType.Joystick, joystick.id, false);
            if (ControllerConnectedEvent != null) ControllerConnectedEvent(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick));
        }

        private static void OnDeviceDisconnected(ControllerDisconnectedEventArgs args) {
            Joystick joystick = _controllers.GetJoystick(args.rewiredId);
            if (joystick == null) return;
            _controllers.joysticks.Remove(joystick);
            foreach (Player player in _players.AllPlayers) player.controllers.RemoveController(joystick);
            if (ControllerDisconnectedEvent != null) ControllerDisconnectedEvent(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick));
        }

        public class TimeHelper {
            public float unscaledTime { get { return UnityEngine.Time.unscaledTime; } }
        }

        public class ControllerHelper {
            internal readonly List<Joystick> joysticks = new List<Joystick>();
            private readonly Keyboard keyboard = new Keyboard();

            public Keyboard Keyboard { get { return keyboard; } }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public int joystickCount { get { return joysticks.Count; } }

            public int GetControllerCount(ControllerType type) {
                // Every type but Joystick gives 1 in this stub, Custom included, while Rewired
                // returns the number of controllers of the type asked for.
                return type == ControllerType.Joystick ? joysticks.Count : 1;
            }

            public Joystick GetJoystick(int joystickId) {
                return joysticks.Find(j => j.id == joystickId);
            }
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs {
        public string name { get; private set; }
        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }

        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType) {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }
    }
}
