// The host's part: what the first scene would hold, frames run, and what the game set up printed.
using System;
using Rewired;

public static class Program {
    public static void Main() {
        ReInput.Initialize(new Rewired.Data.UserData());
        for (int i = 0; i < 3; i++) {
            UnityEngine.Engine.Frame();
            ReInput.Update();
        }
        PlatformInputManager manager = ReInput.primaryInputManager;
        Console.WriteLine("Joysticks found by the " + ReInput.currentPlatform + " back-end: " + (manager != null ? manager.deviceCount : 0));
        ReInput.Shutdown();
    }
}
