using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Rewired;
using Rewired.Platforms;
using Rewired.Utils;
using UnityEngine;

/// <summary>
/// The game as the program starts it, once for the game's tests: the example's first scene on the Linux stand-in with
/// "Pad A" plugged in, two frames and the main menu entered.
/// </summary>
public sealed class GameScene : IDisposable {
    [DllImport("linux_pad", EntryPoint = "standin_switch")]
    private static extern void PadSwitch(int on);

    public readonly core.Game Game;

    public GameScene() {
        PadSwitch(1);
        LinuxPad.PlugPad(0, "Pad A", 0x045e, 0x028e, 2, 8, 0, 0);
        UnityTools.platform = Platform.Linux;
        Game = FirstScene.Build();
        Engine.Frame();
        Engine.Frame();
        core.Game.Instance.OnMainMenuEnter();
    }

    /// <summary>Runs frames until the stand-in's hot-plug has reached the game.</summary>
    public static void FramesUntil(Func<bool> done) {
        for (int i = 0; i < 100 && !done(); i++) {
            Thread.Sleep(50);
            Engine.Frame();
        }
    }

    public void Dispose() {
        UnityEngine.Object.Destroy(Game.gameObject);
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<InputManager>().gameObject);
        Engine.Frame();
        PadSwitch(0);
        // The finalizers of the tests' spawners and timed actions unregister from the game's Updater: they run now,
        // while the game is still there.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // The game lives as long as the program, so it never lets go of its instance or of Rewired's controller
        // events: the tests after these start without it.
        GameReset.Reset();
        foreach (string e in new[] { "ControllerConnectedEvent", "ControllerDisconnectedEvent" }) {
            typeof(ReInput).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }

    private class GameReset : core.Game {
        public static void Reset() {
            instance = null;
        }
    }
}
