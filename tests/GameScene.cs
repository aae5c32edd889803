using System;
using System.Reflection;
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
    public readonly core.Game Game;

    public GameScene() {
        LinuxPad.Switch(1);
        LinuxPad.PlugPad(0, "Pad A", 0x045e, 0x028e, 2, 8, 0, 0);
        UnityTools.platform = Platform.Linux;
        Game = FirstScene.Build();
        Engine.Frame();
        Engine.Frame();
        core.Game.Instance.OnMainMenuEnter();
    }

    /// <summary>Runs frames until the stand-in's hot-plug has reached the game.</summary>
    public static void FramesUntil(Func<bool> done) {
        for (int i = 0; i < 400 && !done(); i++) {
            Thread.Sleep(50);
            Engine.Frame();
        }
    }

    /// <summary>Sets a serialized field as the scene file holds it.</summary>
    public static T Set<T>(T target, string field, object value) {
        Field(target, field).SetValue(target, value);
        return target;
    }

    public static T Get<T>(object target, string field) {
        return (T)Field(target, field).GetValue(target);
    }

    private static FieldInfo Field(object target, string field) {
        FieldInfo f = null;
        for (Type t = target.GetType(); f == null; t = t.BaseType) f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
        return f;
    }

    /// <summary>Runs frames of a tenth of a second for the time given.</summary>
    public static void Frames(float seconds) {
        for (float t = 0f; t < seconds - 0.001f; t += 0.1f) Engine.Frame(0.1f);
    }

    /// <summary>The exceptions the engine reported while the action ran, each with its stack.</summary>
    public static System.Collections.Generic.List<string> Exceptions(Action run) {
        var reports = new System.Collections.Generic.List<string>();
        Application.LogCallback listen = (text, stack, type) => { if (type == LogType.Exception) reports.Add(text + stack); };
        Application.logMessageReceived += listen;
        try { run(); } finally { Application.logMessageReceived -= listen; }
        return reports;
    }

    public static FMOD.Studio.EventInstance Instance(audio.AudioPlayer player) {
        return Get<FMOD.Studio.EventInstance>(player, "audioEventInstance");
    }

    public static float Parameter(FMOD.Studio.EventInstance e, string name) {
        e.getParameter(name, out FMOD.Studio.ParameterInstance parameter);
        parameter.getValue(out float value);
        return value;
    }

    public static bool Playing(FMOD.Studio.EventInstance e) {
        var state = FMOD.Studio.PLAYBACK_STATE.STOPPED;
        e.getPlaybackState(ref state);
        return state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
    }

    public void Dispose() {
        UnityEngine.Object.Destroy(Game.gameObject);
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<InputManager>().gameObject);
        Engine.Frame();
        LinuxPad.Switch(0);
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
