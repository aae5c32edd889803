// Stand-in for Rewired's core library (Rewired_Core): players, the controllers assigned to them and the maps
// that turn a controller's buttons, axes and keys into the player's actions.
using System;
using System.Collections.Generic;
using Rewired.Data;

namespace Rewired {
    public enum ControllerElementType { Axis = 0, Button = 1 }

    /// <summary>One action bound to one element: a joystick axis or button, or a keyboard key.</summary>
    public class ActionElementMap {
        public int actionId;
        public ControllerElementType elementType;
        public int elementIndex;
        public UnityEngine.KeyCode keyCode;
        public Pole axisContribution;
        public bool invert;

        public ActionElementMap Clone() {
            return (ActionElementMap)MemberwiseClone();
        }
    }

    /// <summary>The actions of one category bound to the elements of one controller.</summary>
    public class ControllerMap {
        public int categoryId;
        public ControllerType controllerType;
        public int controllerId;
        public List<ActionElementMap> AllMaps = new List<ActionElementMap>();

        public ControllerMap Clone() {
            var map = (ControllerMap)MemberwiseClone();
            map.AllMaps = AllMaps.ConvertAll(m => m.Clone());
            return map;
        }
    }

    public class Player {
        private readonly Dictionary<int, bool> buttonsNow = new Dictionary<int, bool>();
        private readonly Dictionary<int, bool> buttonsBefore = new Dictionary<int, bool>();

        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerHelper controllers { get; private set; }

        internal Player(int id, string name) {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        /// <summary>The sum of every bound element of every assigned controller, clamped to -1..1.</summary>
        public float GetAxis(int actionId) {
            float value = 0f;
            foreach (ControllerMap map in controllers.maps.maps) {
                Controller controller = controllers.Find(map);
                if (controller == null) continue;
                foreach (ActionElementMap element in map.AllMaps) {
                    if (element.actionId == actionId) value += ReadAxis(controller, element);
                }
            }
            return Utils.MathTools.Clamp(value, -1f, 1f);
        }

        public bool GetButton(int actionId) {
            // The 0.5 threshold is fixed in this stub, while Rewired decides when an axis counts
            // as pressed from the button dead zone of the input behavior the action uses.
            return Math.Abs(GetAxis(actionId)) > 0.5f;
        }

        public bool GetButtonDown(int actionId) {
            bool before;
            buttonsBefore.TryGetValue(actionId, out before);
            return GetButton(actionId) && !before;
        }

        public bool GetButtonUp(int actionId) {
            bool before;
            buttonsBefore.TryGetValue(actionId, out before);
            return !GetButton(actionId) && before;
        }

        private static float ReadAxis(Controller controller, ActionElementMap element) {
            float value;
            var joystick = controller as Joystick;
            if (joystick != null) {
                if (element.elementType == ControllerElementType.Axis) {
                    value = element.elementIndex < joystick.axisCount ? joystick.GetAxis(element.elementIndex) : 0f;
                } else {
                    value = element.elementIndex < joystick.buttonCount && joystick.GetButton(element.elementIndex) ? 1f : 0f;
                }
            } else {
                value = ((Keyboard)controller).GetKey(element.keyCode) ? 1f : 0f;
            }
            if (element.elementType == ControllerElementType.Button && element.axisContribution == Pole.Negative) value = -value;
            return element.invert ? -value : value;
        }

        /// <summary>Called once a frame after the controllers' data is filled: remembers the buttons of the last frame.</summary>
        internal void Update() {
            buttonsBefore.Clear();
            foreach (KeyValuePair<int, bool> pair in buttonsNow) buttonsBefore[pair.Key] = pair.Value;
            buttonsNow.Clear();
            foreach (ControllerMap map in controllers.maps.maps) {
                foreach (ActionElementMap element in map.AllMaps) buttonsNow[element.actionId] = GetButton(element.actionId);
            }
        }

        public class ControllerHelper {
            private readonly Player player;
            private readonly List<Joystick> joysticks = new List<Joystick>();
            private bool hasKeyboardAssigned;

            internal ControllerHelper(Player player) {
                this.player = player;
                maps = new MapHelper();
            }

            public MapHelper maps { get; private set; }
            public int joystickCount { get { return joysticks.Count; } }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public Keyboard Keyboard { get { return ReInput.controllers.Keyboard; } }
            public bool hasKeyboard { get { return hasKeyboardAssigned; } }

            /// <summary>Assigns a controller to this player, with the default maps of its type.</summary>
            public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers) {
                Controller controller = controllerType == ControllerType.Keyboard ? ReInput.controllers.Keyboard
                    : (Controller)ReInput.controllers.GetJoystick(controllerId);
                if (controller == null || Find(controller)) return;
                if (removeFromOtherPlayers) {
                    foreach (Player other in ReInput.players.AllPlayers) if (other != player) other.controllers.RemoveController(controller);
                }
                if (controller is Joystick) joysticks.Add((Joystick)controller);
                else hasKeyboardAssigned = true;
                List<ControllerMap> defaults = controllerType == ControllerType.Keyboard ? ReInput.UserData.keyboardMaps : ReInput.UserData.joystickMaps;
                foreach (ControllerMap map in defaults) {
                    ControllerMap copy = map.Clone();
                    copy.controllerType = controllerType;
                    copy.controllerId = controller.id;
                    maps.maps.Add(copy);
                }
            }

            public void RemoveController(Controller controller) {
                if (!Find(controller)) return;
                if (controller is Joystick) joysticks.Remove((Joystick)controller);
                else hasKeyboardAssigned = false;
                maps.maps.RemoveAll(m => m.controllerType == controller.type && m.controllerId == controller.id);
            }

            private bool Find(Controller controller) {
                return controller is Joystick ? joysticks.Contains((Joystick)controller) : hasKeyboardAssigned;
            }

            internal Controller Find(ControllerMap map) {
                if (map.controllerType == ControllerType.Keyboard) return hasKeyboardAssigned ? Keyboard : null;
                return joysticks.Find(j => j.id == map.controllerId);
            }

            public class MapHelper {
                internal readonly List<ControllerMap> maps = new List<ControllerMap>();

                public ControllerMap GetFirstMapInCategory(Controller controller, int categoryId) {
                    return maps.Find(m => m.categoryId == categoryId && m.controllerType == controller.type && m.controllerId == controller.id);
                }

                /// <summary>Puts a map in place of the controller's map of the same category.</summary>
                public void AddMap(Controller controller, ControllerMap map) {
                    ControllerMap copy = map.Clone();
                    copy.controllerType = controller.type;
                    copy.controllerId = controller.id;
                    maps.RemoveAll(m => m.categoryId == copy.categoryId && m.controllerType == copy.controllerType && m.controllerId == copy.controllerId);
                    maps.Add(copy);
                }
            }
        }
    }

    public class PlayerHelper {
        internal readonly List<Player> players = new List<Player>();
        internal Player systemPlayer;

        /// <summary>The players, without the system player.</summary>
        public int playerCount { get { return players.Count; } }
        public IList<Player> Players { get { return players.AsReadOnly(); } }

        public IList<Player> AllPlayers {
            get {
                var all = new List<Player>(players);
                all.Add(systemPlayer);
                return all;
            }
        }

        public Player GetPlayer(int playerId) {
            return playerId == systemPlayer.id ? systemPlayer : players.Find(p => p.id == playerId);
        }

        public Player GetSystemPlayer() {
            return systemPlayer;
        }
    }
}

namespace Rewired.Dev {
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdFieldInfoAttribute : Attribute {
        public string categoryName;
        public string friendlyName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PlayerIdFieldInfoAttribute : Attribute {
        public string friendlyName;
    }
}
