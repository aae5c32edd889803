// The host's part: what the first scene would hold, frames run, and what the game set up printed.
using System;
using Rewired;
using UnityEngine;

public static class Program {
    public static void Main() {
        var inputManager = new GameObject("Rewired Input Manager");
        inputManager.AddComponent<InputManager>();
        for (int i = 0; i < 3; i++) Engine.Frame();
        PlatformInputManager manager = ReInput.primaryInputManager;
        Console.WriteLine("Joysticks found by the " + ReInput.currentPlatform + " back-end: " + (manager != null ? manager.deviceCount : 0));
        UnityEngine.Object.Destroy(inputManager);
        Engine.Frame();
    }
}
