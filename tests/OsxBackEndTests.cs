using System;
using Rewired;
using Rewired.Platforms;
using Rewired.Utils;
using Xunit;

[Collection("ReInput")]
public class OsxBackEndTests {
    [Fact]
    public void CoreToldMacOSStartsTheOsxInputManager() {
        Platform platform = UnityTools.platform;
        UnityTools.platform = Platform.OSX;
        try {
            // No framework is loadable here, so the manager's constructor stops at its first CoreFoundation call.
            var ex = Assert.Throws<TypeInitializationException>(() => ReInput.Initialize(new Rewired.Data.ConfigVars()));
            Assert.Equal("Rewired.OSX.SystemSleepHelper", ex.TypeName);
            Assert.Contains("OsxJoystickInputManager..ctor", ex.StackTrace);
            Assert.Contains("Rewired.InputManagers.Initializer.Initialize", ex.StackTrace);
        } finally {
            ReInput.Shutdown();
            UnityTools.platform = platform;
        }
    }
}
