/*
 * Declares what a controller device exposes beyond a HID device: its element layout and counts,
 * vibration control, an element-change callback, and a refresh of every element's value.
 */
using Rewired;

internal interface IControllerDevice : IHidDevice
{
    int DeviceIndex { get; }
    
    ElementInfo Elements { get; }

    InputSource Source { get; }
    int ButtonCount { get; }
    int AxisCount { get; }

    int HatCount { get; }

    bool SupportsVibration { get; }

    int VibrationMotorCount { get; }

    string HardwareIdentifier { get; }

    void SetVibration(int motorIndex, float level, bool stopOtherMotors);
    void StopVibration();

    void SetElementChangedDelegate(ElementChangedCallback callback);

    // Updates values of all Elements, not just Elements that have changed
    void UpdateValueOfAllElements();
}


/// <summary>
/// Takes no arguments, so a handler learns nothing about which device attached.
/// </summary>
internal delegate void DeviceAttachedHandler();
