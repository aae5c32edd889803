using Rewired;
using Rewired.Platforms;
using Rewired.Utils;
using Xunit;

public class LinuxBackendTests {
    [Fact]
    public void CoreStartsTheLinuxManagerThroughMainAndInitializer() {
        UnityTools.platform = Platform.Linux;
        ReInput.Initialize(new Rewired.Data.UserData());
        try {
            Assert.IsType<JoystickInputManager>(ReInput.primaryInputManager);
            Assert.IsType<DeviceInputSource>(ReInput.primaryInputManager.inputSource);
            ReInput.Update();
            Assert.Equal(0, ReInput.primaryInputManager.deviceCount);
        } finally {
            ReInput.Shutdown();
        }
    }

    [Fact]
    public void HatAngleIsClockwiseFromUpInHundredthsAndDropsInputForASecond() {
        var hat = new StickInput(16, 17, new AxisData(0, -1, 1, 0, 0, 0), new AxisData(0, -1, 1, 0, 0, 0));
        hat.SetAxisValue(1, 0, 0f);
        Assert.Equal(-1, hat.Angle);
        UnityEngine.Engine.Frame(1.5f);
        hat.SetAxisValue(1, 0, 0f);
        Assert.Equal(9000, hat.Angle);
        hat.SetAxisValue(-1, 1, 0f);
        Assert.Equal(4500, hat.Angle);
        hat.SetAxisValue(0, 0, 0f);
        hat.SetAxisValue(1, 1, 0f);
        Assert.Equal(18000, hat.Angle);
        hat.SetAxisValue(-1, 0, 0f);
        Assert.Equal(22500, hat.Angle);
    }
}
