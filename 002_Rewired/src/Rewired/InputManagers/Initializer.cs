/*
 * Supplies the platform initializer that builds Rewired's native Linux joystick input manager. One
 * shared instance is handed out. Initialize returns the manager on Linux. It returns null on any
 * other platform, or when construction throws, which leaves input to Unity.
 */
using Rewired.Interfaces;
using Rewired.Platforms;
using Rewired.Data;

namespace Rewired.InputManagers {
    [CustomClassObfuscation(renamePrivateMembers = true, renamePubIntMembers = false)]
    [CustomObfuscation(rename = false)]
    internal class Initializer : PlatformInitializer {

        /// <summary>
        /// Created on first request and reused afterwards.
        /// </summary>
        private static PlatformInitializer instance = null;

        public static PlatformInitializer GetPlatformInitializer() {
            if(instance == null) instance = new Initializer();
            return instance;
        }

        public Initializer() : base() { }

        public override object Initialize(ConfigVars configVars) {
            // Only Linux is handled; every other platform falls through to the null return.
            switch(Rewired.Utils.UnityTools.platform) {
                case Platform.Linux:
                {
                    // Create a new Linux source instance
                    try {
                        return new JoystickInputManager(
                            configVars,
                            ReInput.GetHardwareJoystickMap_InputManager,
                            ReInput.GetNewJoystickId,
                            true,
                            configVars.GetPlatformVar_useNativeMouse(),
                            false,
                            configVars.useEnhancedDeviceSupport
                        );
                    } catch {
                        Logger.LogWarning("Unable to initialize Linux native input source. Falling back to Unity input.");
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The source string is ignored; each call gets a new Linux element identifier.
        /// </summary>
        public override IElementIdentifierTool CreateTool(string inputSourceString) {
            return new Dev.Tools.LinuxJoystickElementIdentifier_Internal();
        }
    }

}
