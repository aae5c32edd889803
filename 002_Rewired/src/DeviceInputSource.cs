/*
 * Keeps a list of joystick devices fetched from an InputDeviceMonitor and passes per-frame update
 * calls on to each of them. The constructor creates the monitor, subscribes to its change
 * notification and fills the list. Each change notification fetches the list again and then raises
 * DeviceChangedEvent. Update asks the monitor to dispatch its pending events.
 */
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Interfaces;

internal class DeviceInputSource : IDisposable, IInputSource {

	private event Action _deviceChanged;

	[Rewired.CustomObfuscation(rename = false)]
	public event Action DeviceChangedEvent {
		add {
			_deviceChanged += value;
		}
		remove {
			_deviceChanged -= value;
		}
	}

	[Rewired.CustomObfuscation(rename = false)]
	public void SystemDeviceConnected() {
	}

	[Rewired.CustomObfuscation(rename = false)]
	public void SystemDeviceDisconnected() {
	}

	#region Public Methods
	[Rewired.CustomObfuscation(rename = false)]
	public void Update() {
		_controllerDriver.DispatchPendingEvents();
	}
	#endregion

	[Rewired.CustomObfuscation(rename = false)]
	public void UpdateDevices(UpdateLoopType updateLoop) {
		// Each device is driven through IDeviceUpdater, so every listed joystick must implement it
		// or the cast throws.
		for(var i = 0; i < _deviceList.Count; i++) {
			((IDeviceUpdater)_deviceList[i]).Update(updateLoop);
		}
	}

	[Rewired.CustomObfuscation(rename = false)]
	public void UpdateFinished () {
		IJoystick device;
		for(var i = 0; i < _deviceList.Count; i++) {
			device = _deviceList[i];
			// Null entries are skipped.
			if(device == null)
				continue;
			((IDeviceUpdater)device).UpdateFinished();
		}
	}

	[Rewired.CustomObfuscation(rename = false)]
	public IList<T> GetJoysticks<T>() where T : class {
		// The cast with as gives null when the list cannot be viewed as IList<T>, for example when
		// T is unrelated to IJoystick.
		return _deviceList as IList<T>;
	}

	private InputDeviceMonitor _controllerDriver;
	private List<IJoystick> _deviceList;

	public DeviceInputSource(Rewired.Config.UpdateLoopSetting updateLoopSetting, bool handleJoysticks, bool handleUnifiedMouse, bool handleUnifiedKeyboard, bool useCustomDrivers) {
		try {
			_controllerDriver = new InputDeviceMonitor();
		} catch(Exception ex) {
			Dispose();
			throw ex;
		}

		_controllerDriver.DevicesChanged += OnDeviceChanged;

		EnumerateDevices();
	}

	void EnumerateDevices() {
		_deviceList = _controllerDriver.GetDeviceInfos();
	}

	#region Device Events/Handling

	void OnDeviceChanged() {
		EnumerateDevices();
		// The list is refreshed first, so subscribers see the new devices.
		if(_deviceChanged != null)
			_deviceChanged();
	}

	#endregion

	public void Dispose() {
		ReleaseResources(true);
		GC.SuppressFinalize(this);
	}

	~DeviceInputSource() {
		ReleaseResources(false);
	}

	protected virtual void ReleaseResources(bool disposing) {
		// The flag makes repeated Dispose or finalizer calls do nothing.
		if (_disposed)
			return;

		// The monitor is disposed only on an explicit Dispose call, not from the finalizer.
		if (disposing) {
			if (_controllerDriver != null) {
				_controllerDriver.Dispose();
			}
		}
		_disposed = true;
	}

	private bool _disposed;

}
