/*
 * Diagnostic tool that lists the joysticks of the Raw Input device source on Linux and writes the
 * selected device's details, axis and hat values, and pressed buttons to a GUIText each frame.
 * Initialize supplies the text. Start checks the platform and input source and subscribes to
 * connect and disconnect events, and Update runs only once Start has succeeded. Connection events
 * clear the state and defer re-reading the device list to the next Update. The + and - keys step
 * through the devices, and only the selected device is kept acquired.
 */
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Interfaces;
using Rewired.Internal;
using Rewired.Platforms;
using Rewired.Utils;
using KeyCode = UnityEngine.KeyCode;

namespace Rewired.Dev.Tools {
	internal sealed class LinuxJoystickElementIdentifier_Internal : IElementIdentifierTool {
		private GUIText text;

		private string textBuffer;

		private int currentDeviceId;

		private DeviceInputSource inputSource;

		private IJoystick currentJoystick;

		private Guid deviceInstanceGuid;

		private IList<IJoystick> joysticks;

		private bool showAllDevices;

		private bool refreshNow;

		private bool ready;

		public void Initialize(GUIText text) {
			this.text = text;
		}

		public void Start() {
			// The editor platform is checked only inside the editor; the current-platform check
			// that follows applies everywhere.
			if (ReInput.isEditor && UnityTools.editorPlatform != EditorPlatform.Linux) {
				Logger.LogError("Linux Element Identifier cannot be run on this editor platform.");
				return;
			}
			if (ReInput.currentPlatform != Platform.Linux) {
				Logger.LogError("Linux Element Identifier cannot be run on this platform.");
				return;
			}
			inputSource = ReInput.primaryInputManager.inputSource as DeviceInputSource;
			if (inputSource == null) {
				Logger.LogError("Unable to initialize Raw Input! You must add a Rewired Input Manager to the scene and set the input mode to Raw Input.");
				return;
			}
			ReInput.primaryInputManager.SystemDeviceConnectedEvent += SystemDeviceConnected;
			ReInput.primaryInputManager.SystemDeviceDisconnectedEvent += SystemDeviceDisconnected;
			UpdateDeviceList();
			// Set last, so Update and the event unsubscription in OnDestroy run only after every
			// check has passed and the handlers were attached.
			ready = true;
		}

		public void Update() {
			if (!ready) {
				return;
			}
			inputSource.Update();
			// The heading is written to the text now, so any early return below still leaves it on
			// screen.
			textBuffer = "Linux Joystick Element Identifier\n\n";
			text.text = textBuffer;
			// Snapshots used below to detect a change of index, or of the device at that index.
			int previousDeviceId = currentDeviceId;
			Guid previousGuid = deviceInstanceGuid;
			if (ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Equals) || ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Plus) || ReInput.controllers.Keyboard.GetKeyDown(KeyCode.KeypadPlus)) {
				currentDeviceId++;
			}
			if (ReInput.controllers.Keyboard.GetKeyDown(KeyCode.KeypadMinus) || ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Minus)) {
				currentDeviceId--;
			}
			// The event handlers only set this flag; the list is re-read here, before the devices
			// are updated.
			if (refreshNow) {
				UpdateDeviceList();
				refreshNow = false;
			}
			inputSource.UpdateDevices(ReInput.currentUpdateLoop);
			int deviceCount = ((joysticks != null) ? joysticks.Count : 0);
			if (deviceCount == 0) {
				return;
			}
			// Wraps around: with 3 devices, pressing - at index 0 gives -1, which becomes 2;
			// pressing + at index 2 gives 3, which becomes 0.
			if (currentDeviceId < 0) {
				currentDeviceId = deviceCount - 1;
			} else if (currentDeviceId >= deviceCount) {
				currentDeviceId = 0;
			}
			deviceInstanceGuid = joysticks[currentDeviceId].InstanceGuid;
			bool deviceChanged = false;
			if (previousDeviceId != currentDeviceId || previousGuid != deviceInstanceGuid) {
				deviceChanged = true;
			}
			// The previous device is released before the new one is acquired, so only the
			// monitored device is held.
			if (currentJoystick == null || deviceChanged) {
				if (currentJoystick != null) {
					currentJoystick.Unacquire();
				}
				currentJoystick = joysticks[currentDeviceId];
				if (currentJoystick == null) {
					return;
				}
				currentJoystick.Acquire();
			}
			if (deviceCount > 0) {
				textBuffer = textBuffer + deviceCount + " connected devices:\n";
			}
			for (int i = 0; i < deviceCount; i++) {
				textBuffer = textBuffer + joysticks[i].HardwareName + "\n";
			}
			textBuffer += "\n";
			textBuffer = textBuffer + "Current Device " + currentDeviceId + ": \"" + currentJoystick.HardwareName + "\"\n";
			textBuffer += "(Press + or - to change monitored device id.)\n\n";
			Log("System Name", "\"" + currentJoystick.HardwareName + "\"");
			Log("Is Bluetooth Device", currentJoystick.IsBluetoothDevice);
			Log("Product Name", "\"" + currentJoystick.ProductName + "\"");
			Log("Manufacturer", "\"" + currentJoystick.Manufacturer + "\"");
			Log("Identifier", currentJoystick.Identifier);
			textBuffer += "\n";
			Log("Axis Count", currentJoystick.AxisCount);
			Log("Button Count", currentJoystick.ButtonCount);
			Log("Hat Count", currentJoystick.HatCount);
			textBuffer += "\n";
			// Logged to the console only when the device changes, not every frame.
			if (deviceChanged) {
				string message = "";
				message = message + "Device Name: \"" + joysticks[currentDeviceId].ProductName + "\"\n";
				message = message + "Identifier: " + currentJoystick.Identifier + "\n";
				Logger.Log(message);
			}
			for (int j = 0; j < currentJoystick.AxisCount; j++) {
				// Each axis shows its float value followed by its raw integer in parentheses.
				string value = currentJoystick.GetAxisValue(j) + " (" + currentJoystick.GetAxisRawValue(j) + ")";
				string key = "Axis " + j;
				Log(key, value);
			}
			for (int k = 0; k < currentJoystick.HatCount; k++) {
				int hatValue = currentJoystick.GetHatValue(k);
				string key = "Hat " + k;
				Log(key, hatValue);
			}
			// Indices of held buttons are joined with ", ", for example "0, 3" when buttons 0 and
			// 3 are down; the string stays empty when none are held.
			string pressedButtons = "";
			for (int l = 0; l < currentJoystick.ButtonCount; l++) {
				bool buttonValue = currentJoystick.GetButtonValue(l);
				if (buttonValue) {
					if (pressedButtons != "") {
						pressedButtons += ", ";
					}
					pressedButtons = pressedButtons + l;
				}
			}
			Log("Buttons ", pressedButtons);
			this.text.text = textBuffer;
		}

		/// <summary>
		/// Handlers are removed only when ready is set, since Start attaches them only on its
		/// successful path.
		/// </summary>
		public void OnDestroy() {
			if (currentJoystick != null) {
				currentJoystick.Unacquire();
			}
			if (ready && ReInput.primaryInputManager != null) {
				ReInput.primaryInputManager.SystemDeviceConnectedEvent -= SystemDeviceConnected;
				ReInput.primaryInputManager.SystemDeviceDisconnectedEvent -= SystemDeviceDisconnected;
			}
		}

		private void UpdateDeviceList() {
			joysticks = inputSource.GetJoysticks<IJoystick>();
		}

		private void SystemDeviceConnected() {
			Refresh();
		}

		private void SystemDeviceDisconnected() {
			Refresh();
		}

		/// <summary>
		/// Clear also resets refreshNow, so the flag must be set after it.
		/// </summary>
		private void Refresh() {
			Clear();
			refreshNow = true;
		}

		private void Clear() {
			currentDeviceId = 0;
			currentJoystick = null;
			deviceInstanceGuid = Guid.Empty;
			joysticks = null;
			showAllDevices = false;
			refreshNow = false;
		}

		/// <summary>
		/// Appends one "key = value" line. The value is formatted with ToString, so bools print as
		/// True or False and ints as digits.
		/// </summary>
		private void Log(string key, object value) {
			LinuxJoystickElementIdentifier_Internal linuxJoystickElementIdentifier_Internal = this;
			linuxJoystickElementIdentifier_Internal.textBuffer = linuxJoystickElementIdentifier_Internal.textBuffer + key + " = " + value.ToString() + "\n";
		}
	}
}
