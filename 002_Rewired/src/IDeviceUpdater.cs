using System;
using Rewired;

/// <summary>
/// Contract for one device in the monitor's list: the per-frame update and vibration calls, plus
/// the identity the joystick manager copies into its wrapper.
/// </summary>
internal interface IDeviceUpdater : IDisposable {
    Guid InstanceGuid { get; }
    string HardwareName { get; }
    string ProductName { get; }
    string Manufacturer { get; }
    string Identifier { get; }
    int ProductId { get; }
    PidVid PidVid { get; }
    int DeviceVersion { get; }
    InputKind DeviceKind { get; }
    bool IsBluetoothDevice { get; }
    bool SupportsVibration { get; }
    int VibrationMotorCount { get; }
    Controller.Extension Extension { get; }

    void Update(UpdateLoopType updateLoop);
    void UpdateFinished();
    void Acquire();
    void Unacquire();
    void SetVibration(int motorIndex, float strength, bool stopOthers);
    void StopVibration();
}
