/*
 * Runs Rewired's core on Linux over the pads of the linux_pad library that LinuxPad wires in, and
 * checks what the back-end reports. Each test sets up pad slots with Set, Plug or PlugPad and then
 * calls Start, so enumeration sees them. Pads plugged afterwards arrive as hot-plugs through a
 * poll thread, so the test waits with FramesUntil. Connect and disconnect events are logged in
 * firing order as "+name id" and "-name id". Dispose unsubscribes and calls Stop, which shuts the
 * core down, so the next test starts it afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Internal;
using UnityEngine;
using Xunit;
using static LinuxPad;

// The Linux back-end's jobs, each from Rewired's core as the program starts it, on the stand-in pads.
public class LinuxPadTests : IDisposable {
    private readonly List<string> events = new List<string>();

    public LinuxPadTests() {
        ReInput.ControllerConnectedEvent += OnConnected;
        ReInput.ControllerDisconnectedEvent += OnDisconnected;
    }

    public void Dispose() {
        ReInput.ControllerConnectedEvent -= OnConnected;
        ReInput.ControllerDisconnectedEvent -= OnDisconnected;
        Stop();
    }

    private void OnConnected(ControllerStatusChangedEventArgs args) {
        events.Add("+" + args.name + " " + args.controllerId);
    }

    private void OnDisconnected(ControllerStatusChangedEventArgs args) {
        events.Add("-" + args.name + " " + args.controllerId);
    }

    [Fact]
    public void EnumerationMakesThePadAJoystickAndLeavesOutOtherInputDevices() {
        // A joystick flag of 0 marks this device as not a joystick, so only the pad is enumerated.
        Set(0, "Stand-in Keyboard", 0x046d, 0xc31c, 0, 0, 0, 0, 5, 0, 0);
        Plug(0, 1);
        PlugPad(1, "Stand-in Pad", 0x045e, 0x028e, 2, 3, 1, 1);
        Start();
        Joystick pad = Assert.Single(ReInput.controllers.Joysticks);
        BridgedControllerHWInfo info = pad.hardwareInfo;
        Assert.Equal("Stand-in Pad", pad.name);
        Assert.Equal(new PidVid(0x028e, 0x045e), info.hw_pidVid);
        // A pad set with one rumble entry reports vibration with two local motors.
        Assert.Equal((2, 3, 1, true, 2), (info.hardwareAxisCount, info.hardwareButtonCount, info.hardwareHatCount, info.hw_supportsVibration, info.hw_localVibrationMotorCount));
        Assert.Equal(new[] { "+Stand-in Pad 0" }, events);
    }

    [Fact]
    public void APadOnSteamsIgnoreListIsSkipped() {
        // This vendor and product pair is on the machine's Steam ignore list, so enumeration drops
        // that pad.
        PlugPad(0, "Ignored Pad", IgnoredVendor, IgnoredProduct, 2, 3, 0, 0);
        PlugPad(1, "Kept Pad", 0x045e, 0x028e, 2, 3, 0, 0);
        Start();
        Assert.Equal("Kept Pad", Assert.Single(ReInput.controllers.Joysticks).name);
    }

    [Fact]
    public void HotPlugConnectsAndDisconnectsAndAReturningPadKeepsItsId() {
        PlugPad(0, "Pad A", 0x045e, 0x028e, 2, 3, 0, 0);
        // Pad B is set with axes of 0..255 but not plugged, so it arrives by hot-plug after Start.
        Set(1, "Pad B", 0x054c, 0x05c4, 1, 4, 0, 255, 10, 1, 0);
        Start();
        Plug(1, 1);
        FramesUntil(() => ReInput.controllers.joystickCount == 2);
        Plug(1, 0);
        FramesUntil(() => ReInput.controllers.joystickCount == 1);
        // Only the pad still present keeps an open node; the one for the unplugged pad was closed.
        Assert.Equal((1, 0), (OpenNodes(0), OpenNodes(1)));
        Plug(1, 1);
        FramesUntil(() => ReInput.controllers.joystickCount == 2);
        // The returning Pad B gets id 1 again rather than a new one.
        Assert.Equal(new[] { "+Pad A 0", "+Pad B 1", "-Pad B 1", "+Pad B 1" }, events);
    }

    [Fact]
    public void TwoIdenticalPadsReturningOnNewNodesKeepTheirIdsInOrder() {
        PlugPad(0, "Pad", 0x045e, 0x028e, 2, 3, 0, 0);
        PlugPad(1, "Pad", 0x045e, 0x028e, 2, 3, 0, 0);
        Start();
        // Slots 2 and 3 repeat the pads' name, vendor and product on new nodes; slot 2 has button
        // south down before it is plugged.
        Set(2, "Pad", 0x045e, 0x028e, 1, 2, short.MinValue, short.MaxValue, 3, 0, 0);
        Set(3, "Pad", 0x045e, 0x028e, 1, 2, short.MinValue, short.MaxValue, 3, 0, 0);
        Event(2, EvKey, BtnSouth, 1);
        Plug(0, 0);
        Plug(1, 0);
        Plug(2, 1);
        Plug(3, 1);
        FramesUntil(() => ReInput.controllers.Joysticks.Any(pad => pad.GetButton(0)));
        // The slot 2 pad, plugged back first, has id 0: its held button shows on joystick 0 and
        // not on joystick 1.
        Assert.Equal((true, false), (ReInput.controllers.GetJoystick(0).GetButton(0), ReInput.controllers.GetJoystick(1).GetButton(0)));
        Assert.Equal(new[] { "+Pad 0", "+Pad 1", "-Pad 0", "-Pad 1", "+Pad 0", "+Pad 1" }, events);
    }

    [Fact]
    public void AxisButtonAndHatEventsReachTheCoreThroughTheMap() {
        PlugPad(0, "Pad", 0x045e, 0x028e, 2, 3, 1, 0);
        Start();
        Engine.Frame(1.5f); // hats drop their first second
        Joystick pad = ReInput.controllers.Joysticks[0];
        Event(0, EvAbs, AbsX, short.MaxValue);
        Event(0, EvAbs, AbsY, short.MinValue);
        Event(0, EvKey, BtnSouth + 1, 1);
        Event(0, EvKey, 0x2c0, 1); // a button the pad does not have is skipped
        Event(0, EvAbs, AbsHat0X, 1);
        Event(0, EvAbs, AbsHat0Y, -1);
        Assert.False(pad.hasReceivedInput);
        ReInput.Update();
        // Axes 0 and 1 come from the stick's extremes; axes 2 and 3 are the hat's x and y, with a
        // hat y of -1 reading 1.
        Assert.Equal(new[] { 1f, -1f, 1f, 1f }, Enumerable.Range(0, 4).Select(pad.GetAxis));
        // buttons 0-2, then the hat's up, right, down and left: up-right reads as both up and right
        Assert.Equal(new[] { false, true, false, true, true, false, false }, Enumerable.Range(0, 7).Select(pad.GetButton));
        Assert.True(pad.hasReceivedInput);
    }

    [Fact]
    public void AnAbsoluteAndARelativeAxisOfOneCodeEachGetTheirOwnEvents() {
        PlugPad(0, "Pad", 0x045e, 0x028e, 2, 3, 0, 0);
        // Adds one relative axis, so the count is the two absolute axes plus one; AbsX and RelX
        // share code 0 but go to axes 0 and 2.
        Relative(0, 1);
        Start();
        Joystick pad = Assert.Single(ReInput.controllers.Joysticks);
        Assert.Equal(3, pad.hardwareInfo.hardwareAxisCount);
        Event(0, EvAbs, AbsX, short.MaxValue);
        Event(0, EvRel, RelX, 1);
        ReInput.Update();
        Assert.Equal(new[] { 1f, 0f, 1f }, Enumerable.Range(0, 3).Select(pad.GetAxis));
    }

    [Fact]
    public void WhenEventsWereDroppedTheStateIsReadBackFromThePad() {
        PlugPad(0, "Pad", 0x045e, 0x028e, 2, 3, 0, 0);
        Start();
        Event(0, EvKey, BtnSouth, 1);
        for (int i = 0; i < 64; i++) Event(0, EvAbs, AbsY, i); // more than the node's queue holds
        ReInput.Update();
        // The button still reads pressed after the overflow, so the state was read back from the
        // pad.
        Assert.True(ReInput.controllers.Joysticks[0].GetButton(0));
    }

    [Fact]
    public void VibrationUploadsTheMotorLevelsAndPlaysThemOnTheNextUpdate() {
        PlugPad(0, "Pad", 0x045e, 0x028e, 2, 3, 0, 1);
        Start();
        Joystick pad = ReInput.controllers.Joysticks[0];
        int strong, weak;
        // Motor index 2 is past the two motors, and the update after it sends nothing: Rumble
        // still returns 0.
        pad.SetVibration(2, 1f); // the pad has two motors
        ReInput.Update();
        Assert.Equal(0, Rumble(0, out strong, out weak));
        pad.SetVibration(0, 0.5f);
        pad.SetVibration(1, 0.25f);
        Assert.Equal(0, Rumble(0, out strong, out weak));
        ReInput.Update();
        // Levels 0.5 and 0.25 give 32767 and 16383, the level times 65535 with the fraction
        // dropped; Rumble's return rises to 1, then to 2 once StopVibration sends zeros.
        Assert.Equal((1, 32767, 16383), (Rumble(0, out strong, out weak), strong, weak));
        pad.StopVibration();
        ReInput.Update();
        Assert.Equal((2, 0, 0), (Rumble(0, out strong, out weak), strong, weak));
    }

    [Fact]
    public void ElementIdentifierToolShowsThePadsAndPlusAndMinusSelectAmongThem() {
        PlugPad(0, "Pad A", 0x045e, 0x028e, 2, 3, 1, 1);
        PlugPad(1, "Pad B", 0x054c, 0x05c4, 4, 10, 0, 0);
        Start();
        var tool = ReInput.CreateElementIdentifierTool();
        var text = new GUIText();
        tool.Initialize(text);
        tool.Start();
        Event(0, EvAbs, AbsX, short.MaxValue);
        Event(0, EvKey, BtnSouth + 2, 1);
        tool.Update();
        // The tool lists both pads and details the current one, pad A at /dev/input/event0.
        Assert.Contains("2 connected devices:\nPad A\nPad B\n\nCurrent Device 0: \"Pad A\"\n", text.text);
        Assert.Contains("System Name = \"Pad A\"\nIs Bluetooth Device = False\nProduct Name = \"Pad A\"\n", text.text);
        Assert.Contains("Identifier = /dev/input/event0\n\nAxis Count = 2\nButton Count = 3\nHat Count = 1\n", text.text);
        // Hat 0 reads -1 with no frame yet past a second, and the pressed south+2 button is listed
        // as 2.
        Assert.Contains("Axis 0 = 1 (32767)\nAxis 1 = 0 (0)\nHat 0 = -1\nButtons  = 2\n", text.text);
        Input.SetKey(KeyCode.Plus, true);
        // Plus moves to the next device, and Minus later moves back to the first.
        tool.Update();
        Assert.Contains("Current Device 1: \"Pad B\"", text.text);
        Engine.Frame();
        Input.SetKey(KeyCode.Plus, false);
        Input.SetKey(KeyCode.Minus, true);
        tool.Update();
        Input.SetKey(KeyCode.Minus, false);
        Assert.Contains("Current Device 0: \"Pad A\"", text.text);
        tool.OnDestroy();
    }
}
