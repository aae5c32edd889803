/*
 * Shows the live state of every connected HID joystick as text in a GUI text element. HidManager
 * callbacks push each element value change into a JoystickEntry, and the device-change and detach
 * callbacks only set a flag. Update rebuilds the entry list from the manager when that flag is
 * set, lets the +/- keys pick the monitored device, then writes its identity, element counts, axis
 * and hat values and active buttons into one output string. Initialize must run before Update,
 * which writes to guiText and may use hidManager. OnDestroy disposes the manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Rewired.Utils;
using Rewired.Interfaces;
using Rewired.Internal;

internal sealed class JoystickInfoTool : IElementIdentifierTool {
	
	/// <summary>
	/// The value callback passes the kind as an int that is cast to this enum, so member order sets
	/// the mapping: 0 is X axis, 1 Y axis, 2 other axis, 3 hat, 4 button.
	/// </summary>
	private enum StickElementKind : int {
		XAxis,
		YAxis,
		OtherAxis,
		Hat,
		Button
	}
	
	/// <summary>
	/// Holds the latest values of one HidJoystick, written by value callbacks and read by Update to
	/// build the readout.
	/// </summary>
	private class JoystickEntry {
		public class StickState {
			
			public readonly bool hasXAxis;
			public readonly bool hasYAxis;
			public readonly int otherAxisCount;
			public readonly int hatCount;
			public int xAxisValue;
			public int yAxisValue;
			/// <summary>
			/// Both arrays stay null when their count is zero; the Set methods below then reject
			/// every index before touching the array.
			/// </summary>
			public readonly int[] otherAxisValues;
			public readonly int[] hatValues;
			
			public StickState(HidDeviceElementSet stick) {
				this.hasXAxis = stick.XAxisElement != null;
				this.hasYAxis = stick.YAxisElement != null;
				this.otherAxisCount = stick.OtherAxisCount;
				this.hatCount = stick.PovCount;
				if (this.otherAxisCount > 0) {
					this.otherAxisValues = new int[this.otherAxisCount];
				}
				if (this.hatCount > 0) {
					this.hatValues = new int[this.hatCount];
					// Hats start at -1, so a hat that has never reported shows -1 in the readout
					// rather than 0.
					for (int i = 0; i < this.hatCount; ++i) this.hatValues[i] = -1;
				}
			}
			
			public void SetOtherAxisValue(int index, int value) {
				if (index < 0 || index >= this.otherAxisCount) throw new ArgumentOutOfRangeException("index");
				this.otherAxisValues[index] = value;
			}
			
			public void SetHatValue(int index, int value) {
				if (index < 0 || index >= this.hatCount) throw new ArgumentOutOfRangeException("index");
				this.hatValues[index] = value;
			}
		}
		
		public class ButtonState {
			
			private int rawValue;
			public readonly bool isPressureSensitive;
			public float normalizedValue;
			public bool isPressed;
			/// <summary>
			/// The setter derives isPressed and normalizedValue from the raw value. For a
			/// pressure-sensitive button, 32768 gives 0.5 and any value of 65536 or more clamps to
			/// 1; zero or negative gives 0 and not pressed. For other buttons, any positive value
			/// gives 1 and pressed.
			/// </summary>
			public int RawValue {
				get {
					return this.rawValue;
				}
				set {
					this.rawValue = value;
					if (!this.isPressureSensitive) {
						this.isPressed = (value > 0);
						this.normalizedValue = (this.isPressed ? 1.0f : 0.0f);
					} else {
						if (value <= 0) {
							this.normalizedValue = 0.0f;
							this.isPressed = false;
						} else {
							this.normalizedValue = Rewired.Utils.MathTools.Clamp((float)value / 65536f, 0.0f, 1.0f);
							this.isPressed = true;
						}
					}
				}
			}
			
			public ButtonState(bool isPressureSensitive) {
				this.isPressureSensitive = isPressureSensitive;
			}
			
			/// <summary>
			/// Copies the fields directly and skips the setter, so nothing is derived again;
			/// isPressureSensitive is readonly and keeps its own value. A null source leaves this
			/// state unchanged.
			/// </summary>
			public void CopyFrom(ButtonState other) {
				if (other == null) return;
				this.rawValue = other.rawValue;
				this.normalizedValue = other.normalizedValue;
				this.isPressed = other.isPressed;
			}
		}
		
		public int lastButtonIndex;
		public int lastAxisIndex;
		public readonly HidJoystick Joystick;
		public readonly int stickCount;
		public int axisCount;
		public int hatCount;
		public int buttonCount;
		public int elementCount;
		public int initialAxisCount;
		public int initialButtonCount;
		public int initialHatCount;
		public readonly JoystickInfoTool.JoystickEntry.ButtonState[] buttons;
		public readonly JoystickInfoTool.JoystickEntry.StickState[] sticks;
		
		public JoystickEntry(HidJoystick joy) {
			this.Joystick = joy;
			// Only Generic devices get sticks; for any other device stickCount is 0 and the sticks
			// array stays null.
			this.stickCount = ((joy.Elements == ElementInfo.Generic) ? ((GenericHidJoystick)joy).StickCount : 0);
			this.axisCount = joy.AxisCount;
			this.hatCount = joy.HatCount;
			this.buttonCount = joy.ButtonCount;
			this.initialAxisCount = this.axisCount;
			this.initialButtonCount = this.buttonCount;
			this.initialHatCount = this.hatCount;
			this.lastAxisIndex = -1;
			this.lastButtonIndex = -1;
			// Each hat counts as eight elements, plus one per button; axes are not counted.
			// Example: 12 buttons and 1 hat give 20.
			this.elementCount = (this.buttonCount + (this.hatCount * 8));
			if (this.stickCount > 0 && joy.Elements == ElementInfo.Generic) {
				this.sticks = new StickState[this.stickCount];
				for (int i = 0; i < this.stickCount; ++i) {
					this.sticks[i] = new StickState(((GenericHidJoystick)joy).GetStick(i));
				}
			}
			if (this.buttonCount > 0) {
				this.buttons = new ButtonState[this.buttonCount];
				for (int i = 0; i < this.buttonCount; ++i) {
					this.buttons[i] = new ButtonState(joy.IsButtonPressureSensitive(i));
				}
			}
		}
		
		/// <summary>
		/// Routes one value to a button or to an element of a stick. An out-of-range stick or
		/// index, or a missing X or Y axis, throws. On a non-Generic device stickCount is 0, so
		/// every non-button kind throws.
		/// </summary>
		public void SetStickValue(StickElementKind type, int stickIndex, int index, int value) {
			// Buttons belong to no stick, so they are set before the stick index is checked.
			if (type == StickElementKind.Button) {
				this.SetButtonValue(index, value);
				return;
			}
			if (stickIndex < 0) throw new ArgumentOutOfRangeException("stickIndex");
			if (stickIndex >= this.stickCount) throw new ArgumentOutOfRangeException("stickIndex");
			StickState stick = this.sticks[stickIndex];
			switch (type) {
				case StickElementKind.XAxis: {
					if (stick.hasXAxis) {
						stick.xAxisValue = value;
						return;
					} else {
						throw new Exception("Stick " + stickIndex + " has no X-Axis but a value was assigned to it!");
					}
				}
				case StickElementKind.YAxis: {
					if (stick.hasYAxis) {
						stick.yAxisValue = value;
						return;
					} else {
						throw new Exception("Stick " + stickIndex + " has no Y-Axis but a value was assigned to it!");
					}
				}
				case StickElementKind.OtherAxis: {
					stick.SetOtherAxisValue(index, value);
					return;
				}
				case StickElementKind.Hat: {
					stick.SetHatValue(index, value);
					return;
				}
				// Ints outside the five enum values, cast from the callback, land here and are
				// ignored.
				default:
					return;
			}
		}
		
		private void SetButtonValue(int index, int value) {
			if (index < 0) throw new ArgumentOutOfRangeException("index");
			if (index >= this.buttonCount) throw new ArgumentOutOfRangeException("index");
			ButtonState button = this.buttons[index];
			button.RawValue = value;
		}
		
		private StickState GetStick(int index) {
			if (index < 0) return null;
			if (index >= this.stickCount) return null;
			// Caps lookups at four sticks even if the device reports more.
			if (index >= 4) return null;
			return this.sticks[index];
		}
	}
	
	/// <summary>
	/// output is rebuilt from scratch each Update, devicesChanged is set by callbacks and cleared
	/// in Update, and joysticks stays null until the first refresh.
	/// </summary>
	private Rewired.Internal.GUIText guiText;
	private HidManager hidManager;
	private string output;
	private int selectedIndex;
	private bool devicesChanged;
	private List<JoystickEntry> joysticks;
	
	public void Initialize(Rewired.Internal.GUIText guiText) { 
		this.guiText = guiText;
		// Device changes and detaches both end in the same flag; the value callback casts its int
		// kind to StickElementKind.
		this.hidManager = new HidManager(true, true, 
			(device, type, stickIndex, index, value) => this.OnElementValueChanged(device, (StickElementKind)type, stickIndex, index, value),
			() => this.HandleDevicesChanged(),
			() => this.HandleDeviceDetached()
		);
	}
	
	public void Start() { }
	
	public void Update() {	
		// The header is pushed to the GUI at once, so with no devices the early return below
		// leaves only the header on screen.
		this.output = "OSX Joystick Element Identifier\n\n";
		this.guiText.text = this.output;

		// The list is rebuilt here rather than in the callback. The selection resets to 0 because
		// positions in the new list need not match the old ones.
		if (this.devicesChanged) {
			this.RefreshDevices();
			this.devicesChanged = false;
			this.selectedIndex = 0;
		}

		if (Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Equals) || Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Plus) || Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.KeypadPlus)) this.selectedIndex++;
		if (Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Minus) || Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.KeypadMinus)) this.selectedIndex--;

		int controllerCount = this.joysticks != null ? this.joysticks.Count : 0;
		if (controllerCount == 0) return;

		// The selection wraps around. With 3 devices, -1 becomes 2 and 3 becomes 0.
		if (this.selectedIndex < 0) this.selectedIndex = (controllerCount - 1);
		if (this.selectedIndex >= controllerCount) this.selectedIndex = 0;

		if (controllerCount > 0) {
			this.output += controllerCount + " connected devices:\n";
		}
		for (int b = 0; b < controllerCount; b++) {
			this.output = this.output + this.joysticks[b].Joystick.ProductName + "\n";
		}
		this.output += "\n";

		var current = this.joysticks[this.selectedIndex];
		this.output += "Current OSX device " + this.selectedIndex + ": " + current.Joystick.ProductName + "\n";
		this.output += "(Press + or - to change monitored device id.)\n\n";
		this.AddValue("Product Name", current.Joystick.ProductName);
		this.AddValue("Manufacturer", current.Joystick.ManufacturerName);
		this.AddValue("Vendor Id", current.Joystick.VendorId);
		this.AddValue("Product Id", current.Joystick.ProductId);
		this.AddValue("Serial Number", current.Joystick.SerialNumber);
		this.output += "\n";
		if (current.Joystick.Elements == ElementInfo.Generic) {
			this.AddValue("Stick Count", ((GenericHidJoystick)current.Joystick).StickCount);
		}
		this.AddValue("Axis Count", current.Joystick.AxisCount);
		this.AddValue("Button Count", current.Joystick.ButtonCount);
		this.AddValue("Hat Count", current.Joystick.HatCount);
		this.output += "\n";

		// Generic devices show the values stored by callbacks in the sticks; Hid devices are read
		// directly from the CustomHidJoystick each frame.
		if (current.Joystick.Elements == ElementInfo.Generic) {
			var stickCount = ((GenericHidJoystick)current.Joystick).StickCount;
			for (int s = 0; s < stickCount; s++) {
				var stick = current.sticks[s];
				string stickName = "Stick " + s;
				string axisPrefix = stickName + " Axis ";
				this.AddValue(axisPrefix + "X:", stick.xAxisValue);
				this.AddValue(axisPrefix + "Y:", stick.yAxisValue);
				for (int c = 0; c < stick.otherAxisCount; c++) {
					this.AddValue(axisPrefix + "Other " + c, stick.otherAxisValues[c]);
				}
				string hatPrefix = stickName + "Hat ";
				for (int k = 0; k < stick.hatCount; k++) {
					this.AddValue(hatPrefix + k, stick.hatValues[k]);
				}
			}
		} else if (current.Joystick.Elements == ElementInfo.Hid) {
			for (int e = 0; e < current.Joystick.AxisCount; e++) {
				this.AddValue(" Axis " + e + ":", ((CustomHidJoystick)current.Joystick).GetAxisValue(e) + " (" +  ((CustomHidJoystick)current.Joystick).GetAxisRawValue(e) + ")");
			}
			for (int h = 0; h < current.Joystick.HatCount; h++) {
				this.AddValue(" Hat " + h + ":", ((CustomHidJoystick)current.Joystick).GetHatValue(h));
			}
		}

		// Pressure-sensitive buttons appear only with nonzero pressure, as "index: pressure";
		// other buttons appear as their index while pressed. Example: "0, 3: 0.50".
		string buttonText = "";
		for (int q = 0; q < current.buttonCount; q++) {
			var button = current.buttons[q];
			if (button.isPressureSensitive) {
				float pressure = button.normalizedValue;
				if (pressure != 0f) {
					if (buttonText != "") buttonText += ", ";
					buttonText += q;
					buttonText += ": ";
					buttonText += pressure.ToString("f2");
				}
			} else if (button.isPressed) {
				if (buttonText != "") buttonText += ", ";
				buttonText += q;
			}
		}
		this.AddValue("Buttons ", buttonText);
		// The full readout replaces the header written at the start of this frame.
		this.guiText.text = this.output;
	}
	
	/// <summary>
	/// Only raises the flag; the rebuild waits for the next Update.
	/// </summary>
	public void OnDevicesChanged() {
		this.devicesChanged = true;
	}
	
	public void OnDeviceDetached() {
		this.devicesChanged = true;
	}
	
	/// <summary>
	/// A null value prints as "NULL" instead of throwing on ToString.
	/// </summary>
	private void AddValue(string label, object value) {
		if (value == null) value = "NULL";
		this.output = this.output + label + " = " + value.ToString() + "\n";	
	}
	
	/// <summary>
	/// Matches entries by reference to the device and updates every match, not just the first. A
	/// null device is ignored.
	/// </summary>
	private void OnElementValueChanged(IControllerDevice device, StickElementKind type, int stickIndex, int index, int value) {
		if (device == null) return;
		for (int i = 0; i < this.joysticks.Count; i++) {
			var entry = this.joysticks[i];
			if (entry.Joystick == device) {
				entry.SetStickValue(type, stickIndex, index, value);
			}
		}
	}
	
	private void HandleDevicesChanged() {
		this.OnDevicesChanged();
	}
	
	private void HandleDeviceDetached() {
		this.OnDeviceDetached();
	}
	
	/// <summary>
	/// Disposes the HID manager once. Clearing the field makes a repeated call do nothing.
	/// </summary>
	public void OnDestroy() {
		// Clearing the field after Dispose makes a second call do nothing.
		if (this.hidManager != null) {
			this.hidManager.Dispose();
			this.hidManager = null;
		}
	}
	
	private void RefreshDevices() {
		this.RefreshDevices(this.GetDeviceList());
	}
	
	private void RefreshDevices(List<HidJoystick> devices) {
		// Old entries are dropped, so every stored value starts over at its initial state after a
		// refresh.
		this.joysticks = new List<JoystickEntry>();
		for (int i = 0; i < devices.Count; i++) {
			this.joysticks.Add(new JoystickEntry(devices[i]));
			var message = "Found joystick! :\n";
			message = message + "ProductName: \"" + devices[i].ProductName + "\"\n";
			message = message + "Manufacturer: \"" + devices[i].ManufacturerName + "\"";
			Rewired.Logger.Log(message);
		}
	}
	
	/// <summary>
	/// Asks the manager to refresh its device set first, then copies the result into a new list.
	/// </summary>
	private List<HidJoystick> GetDeviceList() {
		this.hidManager.RefreshAndGetCount();
		return new List<HidJoystick>(this.hidManager.GetDevices());
	}
}
