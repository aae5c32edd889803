using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Rewired;
using Rewired.Platforms;
using Rewired.Utils;

/// <summary>
/// The stand-in pads of stubs/linux_pad.c as the tests set them up. .NET binds each P/Invoke once per process, so the
/// back-end's libudev.so.1, libc.so.6 and libsteam_api go to the stand-in for the whole run, before any test: it passes
/// every call that is not about its own handles on to the real libraries, and creates its udev context only while a
/// test has switched it on. The machine runs Steam with an ignore list, which the back-end reads once per process.
/// </summary>
internal static class LinuxPad {
    private const string Library = "linux_pad";
    public const int EvKey = 1, EvRel = 2, EvAbs = 3, RelX = 0, BtnSouth = 0x130, AbsX = 0, AbsY = 1, AbsHat0X = 16, AbsHat0Y = 17;
    public const int IgnoredVendor = 0x1234, IgnoredProduct = 0x5678;

    [DllImport(Library, EntryPoint = "standin_switch")]
    public static extern void Switch(int on);

    [DllImport(Library, EntryPoint = "standin_steam")]
    private static extern void SteamRunning(int running);

    [DllImport(Library, EntryPoint = "pad_set")]
    public static extern void Set(int slot, string name, int vendor, int product, int joystick, int axes, int min, int max, int buttons, int hats, int rumble);

    [DllImport(Library, EntryPoint = "pad_rel")]
    public static extern void Relative(int slot, int rels);

    [DllImport(Library, EntryPoint = "pad_plug")]
    public static extern void Plug(int slot, int present);

    [DllImport(Library, EntryPoint = "pad_event")]
    public static extern void Event(int slot, int type, int code, int value);

    [DllImport(Library, EntryPoint = "pad_open")]
    public static extern int OpenNodes(int slot);

    [DllImport(Library, EntryPoint = "pad_rumble")]
    public static extern int Rumble(int slot, out int strong, out int weak);

    [ModuleInitializer]
    internal static void MapBackEndLibraries() {
        SteamRunning(1);
        IntPtr pad = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "liblinux_pad.so"));
        NativeLibrary.SetDllImportResolver(typeof(JoystickInputManager).Assembly, (name, assembly, path) =>
            name == "libudev.so.1" || name == "libc.so.6" || name == "libsteam_api" ? pad : IntPtr.Zero);
    }

    /// <summary>A plugged-in pad with axes of -32768..32767.</summary>
    public static void PlugPad(int slot, string name, int vendor, int product, int axes, int buttons, int hats, int rumble) {
        Set(slot, name, vendor, product, 1, axes, short.MinValue, short.MaxValue, buttons, hats, rumble);
        Plug(slot, 1);
    }

    /// <summary>Switches the stand-in on and starts Rewired's core on Linux, as the program does.</summary>
    public static void Start() {
        Switch(1);
        UnityTools.platform = Platform.Linux;
        ReInput.Initialize(new Rewired.Data.UserData());
    }

    public static void Stop() {
        ReInput.Shutdown();
        Switch(0);
    }

    /// <summary>Runs frames until the monitor's poll thread has handed a hot-plug on and the core shows it.</summary>
    public static void FramesUntil(Func<bool> done) {
        for (int i = 0; i < 400 && !done(); i++) {
            Thread.Sleep(50);
            UnityEngine.Engine.Frame();
            ReInput.Update();
        }
    }
}
