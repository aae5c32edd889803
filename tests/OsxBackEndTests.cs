using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Threading;
using Rewired;
using Rewired.HID.Drivers;
using Rewired.Interfaces;
using Rewired.Internal;
using Rewired.Platforms;
using Rewired.Utils;
using UnityEngine;
using Xunit;

/// <summary>The macOS back-end as Rewired's core starts it, on the framework stand-in stubs/osx_frameworks.c.</summary>
public class OsxBackEndTests : IDisposable {
    private const string Frameworks = "osx_frameworks";
    [DllImport(Frameworks)] private static extern void osx_reset();
    [DllImport(Frameworks)] private static extern int osx_add_pad(string product, string manufacturer, string serial, string transport, int vendorId, int productId,
        int version, int location, int usagePage, int usage, string classes, int motors, int[] elements, int count);
    [DllImport(Frameworks)] private static extern void osx_remove_pad(int id);
    [DllImport(Frameworks)] private static extern void osx_input(int id, int cookie, long value);
    [DllImport(Frameworks)] private static extern int osx_escape(int index, int[] record);
    [DllImport(Frameworks)] private static extern int osx_activity();
    [DllImport(Frameworks)] private static extern int osx_devices();
    [DllImport(Frameworks)] private static extern void osx_report(int id, int type, byte[] report, int length);
    [DllImport(Frameworks)] private static extern int osx_output(int index, byte[] record);
    [DllImport(Frameworks)] private static extern IntPtr CFDictionaryCreateMutable(IntPtr allocator, long capacity, IntPtr keyCallBacks, IntPtr valueCallBacks);
    [DllImport(Frameworks)] private static extern void CFDictionarySetValue(IntPtr dictionary, IntPtr key, IntPtr value);

    // A game pad collection holding X, Y (0..255), a hat (0..7) and two buttons: cookies 1 to 6.
    private static readonly int[] Pad = {
        -1, 513, 1, 5, 0, 0, 0,
        0, 3, 1, 0x30, 0, 255, 8,
        0, 3, 1, 0x31, 0, 255, 8,
        0, 1, 1, 0x39, 0, 7, 4,
        0, 2, 9, 1, 0, 1, 1,
        0, 2, 9, 2, 0, 1, 1 };

    private readonly Platform platform = UnityTools.platform;
    private readonly GameObject scene = new GameObject("Rewired Input Manager");

    /// <summary>
    /// Runs once before any test, so the resolver and both drivers are in place before the first
    /// pad is plugged.
    /// </summary>
    static OsxBackEndTests() {
        // The frameworks' absolute paths do not load here; the runtime then asks this handler.
        AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) => name.StartsWith("/System/Library/Frameworks/")
            ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "lib" + Frameworks + ".so")) : IntPtr.Zero;
        // Pads of vendor 0x1209 have a driver: reports of id 1 with two axes, three buttons and a hat; two motors.
        HIDDeviceDriver.Register(new ReportLayout { vendorId = 0x1209, productId = 0x028e, reportId = 1, axes = 2, buttons = 3, hats = 1, motors = 2 });
        // Pads of vendor 0x120a have signed axes whose descriptor gives the bounds swapped.
        HIDDeviceDriver.Register(new ReportLayout { vendorId = 0x120a, productId = 0x028e, reportId = 1, axes = 2, axisMin = 127, axisMax = -128 });
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so the reset clears pads left by the previous
    /// test. It must run before the InputManager is added, and the platform must be OSX by then, or
    /// another back-end is chosen.
    /// </summary>
    public OsxBackEndTests() {
        osx_reset();
        UnityTools.platform = Platform.OSX;
        // Rewired starts with a test's first frame, so the pads it plugs before are present at the start.
        scene.AddComponent<InputManager>();
    }

    /// <summary>
    /// Unity defers Destroy, so a frame has to pass before the manager is gone. The platform is
    /// restored only after that.
    /// </summary>
    public void Dispose() {
        UnityEngine.Object.Destroy(scene);
        Engine.Frame();
        UnityTools.platform = platform;
    }

    /// <summary>
    /// Each element is a record of seven ints, hence Length / 7. Pads plugged together need
    /// distinct locations.
    /// </summary>
    private static int Plug(string name = "Pad", int vendorId = 0x045e, int location = 0x14100000, int usage = 5, string classes = "", int motors = 0, int[] elements = null) {
        elements = elements ?? Pad;
        return osx_add_pad(name, "Maker", "S1", "USB", vendorId, 0x028e, 0x110, location, 1, usage, classes, motors, elements, elements.Length / 7);
    }

    [Fact]
    public void PadsAreMatchedEnumeratedAndKeepTheirIdWhenTheyComeBack() {
        int pad = Plug();
        Plug(vendorId: 0x1234);
        Plug("Keyboard", usage: 6);
        Plug("No Elements", location: 3, elements: new int[0]);
        Engine.Frame();
        Assert.Equal("OsxJoystickInputManager", ReInput.primaryInputManager.GetType().Name);
        Joystick joystick = Assert.Single(ReInput.controllers.Joysticks);
        // The ignored pad's and the pad with no elements' devices are released; only the joystick's stays.
        Assert.Equal(1, osx_devices());
        Assert.Equal("Pad", joystick.name);
        Assert.Equal(4, joystick.axisCount);
        Assert.Equal(6, joystick.buttonCount);
        Plug("Second Pad", location: 2);
        Engine.Frame();
        Assert.Same(joystick, ReInput.controllers.Joysticks[0]);
        osx_remove_pad(pad);
        Engine.Frame();
        Assert.Equal("Second Pad", Assert.Single(ReInput.controllers.Joysticks).name);
        Plug("Third Pad", location: 1);
        Plug();
        Engine.Frame();
        // The last Plug repeats the first pad's name and location, and it gets the old id back
        // even though Third Pad came in between.
        Assert.Equal("Pad", ReInput.controllers.GetJoystick(joystick.id).name);
    }

    [Fact]
    public void QueuedValuesReachTheControllerDataThroughTheMap() {
        int pad = Plug();
        Engine.Frame();
        Joystick joystick = ReInput.controllers.Joysticks[0];
        Assert.False(joystick.hasReceivedInput);
        osx_input(pad, 2, 255);
        osx_input(pad, 3, 0);
        osx_input(pad, 4, 2);
        osx_input(pad, 6, 1);
        Engine.Frame();
        // X at 255 and Y at 0 are the two ends of 0..255, so they read 1 and -1.
        Assert.Equal(new[] { 1f, -1f, 1f, 0f }, Enumerable.Range(0, 4).Select(joystick.GetAxis));
        Assert.Equal(new[] { false, true, false, true, false, false }, Enumerable.Range(0, 6).Select(joystick.GetButton));
        Assert.True(joystick.hasReceivedInput);
        // A button-only pad whose one button is pressure-sensitive (8 bits), held at half.
        int buttons = Plug("Buttons", location: 2, elements: new[] { -1, 513, 1, 5, 0, 0, 0, 0, 2, 9, 1, 0, 255, 8 });
        Engine.Frame();
        // 128 of 255 is past half, enough to count the pressure button as pressed.
        osx_input(buttons, 2, 128);
        Engine.Frame();
        Assert.True(ReInput.controllers.Joysticks[1].GetButton(0));
    }

    [Fact]
    public void DriverPadReportsReachTheDataAndVibrationGoesOutAsAReport() {
        int pad = Plug("Driver Pad", vendorId: 0x1209);
        Engine.Frame();
        Joystick joystick = ReInput.controllers.Joysticks[0];
        // Report id 1, axes 255 and 0, then button byte 5 (bits 0 and 2), which sets buttons 0 and
        // 2.
        osx_report(pad, 0, new byte[] { 1, 255, 0, 5, 3 }, 5);
        osx_report(pad, 2, new byte[] { 1, 0, 255, 2, 1 }, 5); // a feature report is no input
        Engine.Frame();
        Assert.Equal(new[] { 1f, -1f, 1f, 0f }, Enumerable.Range(0, 4).Select(joystick.GetAxis));
        Assert.Equal(new[] { true, false, true, false, true, false, false }, Enumerable.Range(0, 7).Select(joystick.GetButton));
        joystick.SetVibration(0, 1f);
        joystick.SetVibration(1, 0.5f);
        byte[] record = new byte[32];
        Assert.Equal(2, osx_output(1, record));
        // Full strength gives 255. Half gives 127, because 0.5 × 255 = 127.5 is truncated.
        Assert.Equal(new byte[] { 1, 1, 1, 255, 127 }, record.Take(5));
        // A signed axis whose range comes from its bit size reaches full deflection both ways.
        int signed = Plug("Signed Pad", vendorId: 0x120a, location: 2);
        Engine.Frame();
        // As signed bytes, 127 and 128 are +127 and -128. They reach +1 and -1 even though the
        // driver gives the bounds swapped.
        osx_report(signed, 0, new byte[] { 1, 127, 128 }, 3);
        Engine.Frame();
        Assert.Equal(new[] { 1f, -1f }, Enumerable.Range(0, 2).Select(ReInput.controllers.Joysticks[1].GetAxis));
    }

    [Fact]
    public void RumbleReachesA360ControllerClassPadOnly() {
        Plug("360 Pad", location: 1, classes: "Xbox360ControllerClass", motors: 2);
        Plug("Other Pad", location: 2, motors: 2);
        Engine.Frame();
        int[] record = new int[3];
        Assert.Equal(1, osx_escape(0, record));
        Assert.Equal(new[] { 0, 1, -1 }, record);
        ReInput.controllers.Joysticks[1].SetVibration(0, 1f);
        ReInput.controllers.Joysticks[0].SetVibration(0, 1f);
        ReInput.controllers.Joysticks[0].SetVibration(1, 0.5f);
        Engine.Frame();
        // Rumble leaves on another thread, so this polls for up to 200 × 10 ms = 2 s for the
        // second escape.
        for (int i = 0; i < 200 && osx_escape(1, record) < 2; i++) Thread.Sleep(10);
        Assert.Equal(new[] { 1, 255, 127 }, record);
        // The wait lets any late send arrive before the count is checked.
        Thread.Sleep(50);
        Assert.Equal(2, osx_escape(0, record));
    }

    [Fact]
    public void InputKeepsTheSystemAwakeAtMostOnceEvery30Seconds() {
        // Off macOS the OS version is below 10.7, so the back-end reports activity instead of taking an assertion.
        int pad = Plug();
        // 31 s pass with no input, and idle time alone reports nothing.
        Engine.Frame(31f);
        Assert.Equal(0, osx_activity());
        osx_input(pad, 6, 1);
        Engine.Frame();
        Assert.Equal(1, osx_activity());
        osx_input(pad, 6, 0);
        Engine.Frame(10f);
        Assert.Equal(1, osx_activity());
        Engine.Frame(25f);
        // The release came 10 s after the first report, inside the 30 s window, so it waited. At
        // 10 + 25 = 35 s the window has passed and it is reported.
        Assert.Equal(2, osx_activity());
        Engine.Frame(40f);
        // No input came after that, so 40 s more adds nothing.
        Assert.Equal(2, osx_activity());
    }

    [Fact]
    public void ElementIdentifierToolShowsTheSelectedPadAndItsValues() {
        // Rewired has to be started before the tool is created. The pads are plugged afterwards
        // and still show up.
        Engine.Frame();
        IElementIdentifierTool tool = ReInput.CreateElementIdentifierTool();
        var text = new GUIText();
        tool.Initialize(text);
        int first = Plug("First Pad", location: 1);
        int second = Plug("Second Pad", vendorId: 0x1209, location: 2);
        tool.Update();
        Assert.Contains("Current OSX device 0: First Pad", text.text);
        // 0x045e is 1118 in decimal.
        Assert.Contains("Vendor Id = 1118\n", text.text);
        osx_input(first, 2, 255);
        osx_input(first, 5, 1);
        tool.Update();
        Assert.Contains("Stick 0 Axis X: = 65536\n", text.text);
        Assert.Contains("Buttons  = 0\n", text.text);
        // Plus moves the selection on to the next device.
        UnityEngine.Input.SetKey(KeyCode.Plus, true);
        tool.Update();
        UnityEngine.Input.SetKey(KeyCode.Plus, false);
        Engine.Frame();
        Assert.Contains("Current OSX device 1: Second Pad", text.text);
        osx_report(second, 0, new byte[] { 1, 255, 0, 5, 3 }, 5);
        tool.Update();
        Assert.Contains("Buttons  = 0, 2\n", text.text);
        tool.OnDestroy();
    }

    [Fact]
    public void PropertyDictionariesGiveEveryEntryAndBooleansTheirValue() {
        Assembly osx = Assembly.Load("Rewired_OSX");
        IntPtr frameworks = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "lib" + Frameworks + ".so"));
        // The exports are variables that hold the boolean objects, so the handle is read through
        // them.
        IntPtr yes = Marshal.ReadIntPtr(NativeLibrary.GetExport(frameworks, "kCFBooleanTrue")), no = Marshal.ReadIntPtr(NativeLibrary.GetExport(frameworks, "kCFBooleanFalse"));
        object[] keys = { Activator.CreateInstance(osx.GetType("CfStringRef"), "Wired"), Activator.CreateInstance(osx.GetType("CfStringRef"), "Queued") };
        IntPtr[] handles = keys.Select(key => (IntPtr)key.GetType().GetProperty("Handle").GetValue(key)).ToArray();
        // Null callbacks mean the dictionary retains nothing, so the keys array must keep the
        // CfStringRef objects alive.
        IntPtr dictionary = CFDictionaryCreateMutable(IntPtr.Zero, 0, IntPtr.Zero, IntPtr.Zero);
        CFDictionarySetValue(dictionary, handles[0], yes);
        CFDictionarySetValue(dictionary, handles[1], no);
        IntPtr[] readKeys = new IntPtr[2], readValues = new IntPtr[2];
        osx.GetType("CoreFoundation").GetMethod("CFDictionaryGetKeysAndValues").Invoke(null, new object[] { dictionary, readKeys, readValues });
        Assert.Equal(handles, readKeys);
        Assert.Equal(new[] { yes, no }, readValues);
        Type interop = osx.GetType("CoreFoundationInterop");
        // The default passed is true, so false for "Queued" shows that the stored value was read.
        Assert.Equal(new object[] { true, false }, keys.Select(key => interop.GetMethod("GetBoolean").Invoke(null, new[] { dictionary, key, true })));
        Assert.False((bool)interop.GetMethod("BooleanToBool").Invoke(null, new object[] { no }));
    }
}
