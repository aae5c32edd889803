/*
 * Supplies the OSX joystick input manager: one shared Initializer is created on first request, and
 * Initialize builds an OsxJoystickInputManager with ReInput callbacks that look up hardware
 * joystick maps and hand out new joystick ids.
 */
using System;
using Rewired.Data;
using Rewired.Interfaces;
using Rewired.Platforms;
using Rewired.Utils;
using Object = System.Object;

namespace Rewired.InputManagers
{
    internal class Initializer : PlatformInitializer
    {
        private new static PlatformInitializer Instance;
        
        public static new PlatformInitializer GetPlatformInitializer()
        {
            // The instance is created on the first call and reused by every later call.
            if (Instance == null)
            {
                Instance = new Initializer();
            }

            return Instance;
        }
        
        public override Object Initialize(ConfigVars configVars)
        {
            if (UnityTools.platform == Platform.OSX)
            {
                return new global::OsxJoystickInputManager(configVars, new Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager>(ReInput.GetHardwareJoystickMap_InputManager), new Func<int>(ReInput.GetNewJoystickId));
            }
            // Other platforms get no input manager from this initializer.
            return null;
        }
        
        public override IElementIdentifierTool CreateTool(string inputSourceString)
        {
            // The input source string is ignored, and a new tool is made on each call.
            return new global::JoystickInfoTool();
        }
    }
}
