/*
 * Checks two things on Linux. An InputManager started by a frame makes Rewired's core run a
 * JoystickInputManager over a DeviceInputSource, and a hat reads its angle.
 */
using Rewired;
using Rewired.Platforms;
using Rewired.Utils;
using Xunit;

public class LinuxBackendTests {
    [Fact]
    public void CoreStartsTheLinuxManagerThroughMainAndInitializer() {
        UnityTools.platform = Platform.Linux;
        var scene = new UnityEngine.GameObject("Rewired Input Manager");
        scene.AddComponent<InputManager>();
        UnityEngine.Engine.Frame();
        Assert.IsType<JoystickInputManager>(ReInput.primaryInputManager);
        Assert.IsType<DeviceInputSource>(ReInput.primaryInputManager.inputSource);
        Assert.Equal(0, ReInput.primaryInputManager.deviceCount);
        UnityEngine.Object.Destroy(scene);
        UnityEngine.Engine.Frame();
    }

    [Fact]
    public void HatAngleIsClockwiseFromUpInHundredthsAndDropsInputForASecond() {
        var hat = new StickInput(16, 17, new AxisData(0, -1, 1, 0, 0, 0), new AxisData(0, -1, 1, 0, 0, 0));
        // The hat reads -1 until a second has passed. After 1.5 seconds, x 1 gives 9000 (90
        // degrees in hundredths), and x -1 with y 1 gives 22500, so y 1 is down.
        hat.SetAxisValue(1, 0, 0f);
        Assert.Equal(-1, hat.Angle);
        UnityEngine.Engine.Frame(1.5f);
        hat.SetAxisValue(1, 0, 0f);
        Assert.Equal(9000, hat.Angle);
        hat.SetAxisValue(-1, 0, 0f);
        hat.SetAxisValue(1, 1, 0f);
        Assert.Equal(22500, hat.Angle);
    }
}
