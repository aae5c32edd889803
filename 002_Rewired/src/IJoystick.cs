/*
 * Contract for a joystick device read by element index: counts of axes, buttons and hats,
 * per-element value queries, and a settable id. Axes can be read both as a float and as a raw
 * integer.
 */
using System;
using Rewired;

internal interface IJoystick : IDisposable, IDeviceUpdater {
	int JoystickId { get; }

	int ButtonCount { get; }

	int AxisCount { get; }

	int HatCount { get; }

	bool HasElements { get; }

	InputSource SourceType { get; }

	bool HasReceivedInput { get; }

	void SetJoystickId(int joystickId);

	float GetAxisValue(int index);

	int GetAxisRawValue(int index);

	bool GetButtonValue(int index);

	int GetHatValue(int index);

	void GetHatDebugData(int index, out string xDescription, out string yDescription);
}
