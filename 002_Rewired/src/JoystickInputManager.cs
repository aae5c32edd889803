/*
 * Bridges a platform device input source to joystick controllers: it finds connected joysticks and
 * wraps each in a JoystickController. Each wrapper reads raw axes, buttons and hats through a
 * hardware map into flat axis and button arrays, which are handed out through
 * UpdateControllerData. Initialize must run after the constructor to create the registry and the
 * first joystick list. Each Update polls the source, rebuilds the list when a device-change flag
 * is set, then reads values. IDs stay stable across reconnects by matching new wrappers against
 * the previous list and a JoystickRegistry of records. Connect and disconnect events come from the
 * difference between the old and new lists.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Rewired;

using Linux = Rewired.Data.Mapping.HardwareJoystickMap.Platform_Linux_Base;
using ElementSourceType = Rewired.Data.Mapping.HardwareElementSourceTypeWithHat;
using HatDirection = Rewired.Data.Mapping.HatDirection;
using HatType = Rewired.Data.Mapping.HatType;
using HatAxisDirection = Rewired.Data.Mapping.AxisDirection;

/// <summary>
/// Owns the list of JoystickController wrappers and the registry. All joystick work is skipped when
/// the handleJoysticks constructor flag is false, so in that mode only the input source is updated
/// and disposed.
/// </summary>
internal class JoystickInputManager : PlatformInputManager
{
    private const InputSource LinuxInputSource = InputSource.Linux;

    // Platform Input Source Interface
    private Rewired.Interfaces.IInputSource _inputSource;
    // Joystick management
    private List<JoystickController> _joysticks;
    /// <summary>
    /// Number of wrappers in _joysticks. Loops in UpdateControllerData and UpdateJoystickValues
    /// index _joysticks up to this count, so UpdateJoysticks sets the list and the count together.
    /// </summary>
    private int _joystickCount;
    /// <summary>
    /// Created only in Initialize and never replaced afterwards, so its records outlive each
    /// rebuild of _joysticks and let a joystick seen earlier get its old IDs back.
    /// </summary>
    private JoystickRegistry _joystickRegistry;
    /// <summary>
    /// Set by device notifications and cleared by HandleDeviceChange during Update, so the joystick
    /// list is only rebuilt inside the update loop and never from the notification itself.
    /// </summary>
    private bool _handleSystemDeviceChange;
    /// <summary>
    /// A method group converted to a delegate yields a new delegate object on each conversion.
    /// Caching it once lets GetInputDataUpdateDelegate return the same instance every time.
    /// </summary>
    private System.Action<int, ControllerDataUpdater> _updateControllerDataCached;
    private PlatformInputManager _primaryInputManager;
    private readonly bool _handleJoysticks;
    private readonly bool _handleUnifiedMouse;
    private readonly bool _handleUnifiedKeyboard;
    /// <summary>
    /// Given the hardware description built by a wrapper, returns its hardware map. Each wrapper
    /// calls it once, from LoadHardwareMap during ConfigureFromMap.
    /// </summary>
    private readonly Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> _getHardwareJoystickMap_InputManager;
    /// <summary>
    /// Supplies a fresh rewired ID, but only for wrappers that neither the previous list nor a
    /// registry record could match.
    /// </summary>
    private readonly Func<int> _getNewJoystickId;

    public JoystickInputManager(
        Rewired.Data.ConfigVars configVars,
        Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager,
        Func<int> getNewJoystickId,
        bool handleJoysticks, bool handleUnifiedMouse, bool handleUnifiedKeyboard, bool useCustomDrivers
    ) {
        // Any failure here goes through OnDestroy so the input source, if already created, is
        // disposed before the exception leaves. _joysticks is still null at this point, so no
        // devices are unacquired.
        try {
            _getHardwareJoystickMap_InputManager = getHardwareJoystickMap_InputManager;
            _getNewJoystickId = getNewJoystickId;
            _handleJoysticks = handleJoysticks;
            _handleUnifiedMouse = handleUnifiedMouse;
            _handleUnifiedKeyboard = handleUnifiedKeyboard;

            // This manager is its own primary manager.
            _primaryInputManager = this;

            _inputSource = new DeviceInputSource(configVars.updateLoop, handleJoysticks, handleUnifiedMouse, handleUnifiedKeyboard, useCustomDrivers);

            // The delegate is cached before the event subscription, so both are ready before
            // Initialize runs.
            _updateControllerDataCached = UpdateControllerData;
            // A device change raised by the source only sets the flag and fires the connected
            // event. The list is rebuilt later in Update.
            _inputSource.DeviceChangedEvent += OnDeviceChanged;

        } catch(Exception ex) {
            // Release resources before rethrowing
            OnDestroy();
            throw ex;
        }
    }

    /// <summary>
    /// Number of joysticks.
    /// </summary>
    [CustomObfuscation(rename=false)]
    public override int deviceCount { get { return _joystickCount; } }

    /// <summary>
    /// Returns this input manager.
    /// </summary>
    [CustomObfuscation(rename=false)]
    public override PlatformInputManager primaryInputManager { get { return _primaryInputManager; } }

    /// <summary>
    /// The platform input source.
    /// </summary>
    [CustomObfuscation(rename=false)]
    public override Rewired.Interfaces.IInputSource inputSource { get { return _inputSource; } }

    /// <summary>
    /// The InputSource enum that corresponds to this platform.
    /// </summary>
    [CustomObfuscation(rename=false)]
    public override InputSource inputSourceType { get { return LinuxInputSource; } }

    /// <summary>
    /// Called after constructor.
    /// </summary>
    [CustomObfuscation(rename=false)]
    public override void Initialize() {
        // When joysticks are not handled, _joystickRegistry and _joysticks stay null. Update,
        // UpdateControllerData and the device-change methods therefore test _handleJoysticks
        // before touching them.
        if (_handleJoysticks) {
            // Init joystick registry
            _joystickRegistry = new JoystickRegistry();

            // Create joysticks
            UpdateJoysticks();
        }
    }

    /// <summary>
    /// Called every frame while this is the active input source.
    /// </summary>
    [CustomObfuscation(rename=false)]
    public override void Update(UpdateLoopType updateLoop) {
        // Update input source
        if(_inputSource != null) {
            // Order per frame: poll the source, apply any pending device change, update the
            // devices, read every wrapper's values, then call UpdateFinished. The list is
            // therefore current before any values are read.
            _inputSource.Update();
        }

        // Update joysticks, poll for joystick value changes
        if (_handleJoysticks) {

            // Update joystick connection status, add/remove any joysticks that were connected/disconnected if a notification was received
            if (_handleSystemDeviceChange) HandleDeviceChange();

            // Update Joysticks
            if (_inputSource != null) _inputSource.UpdateDevices(updateLoop);

            // Runs after UpdateDevices so that every wrapper reads the raw state the source
            // produced for this frame.
            UpdateJoystickValues();

            if (_inputSource != null) _inputSource.UpdateFinished();
        }
    }

    /// <summary>
    /// Called when system is shutting down or crashing.
    /// </summary>
    [CustomObfuscation(rename=false)]
    public override void OnDestroy() {
        // Release all devices
        if (_joysticks != null) {
            // Unacquires each wrapped device before the input source is disposed. Null entries and
            // wrappers without a device are skipped.
            int count = _joysticks.Count;
            for (int i = 0; i < count; i++) {
                // Unacquire the device
                if(_joysticks[i] != null && _joysticks[i].Joystick != null) ((IDeviceUpdater)_joysticks[i].Joystick).Unacquire();
            }
        }

        // Dispose input source
        if(_inputSource != null) ((IDisposable)_inputSource).Dispose();
    }

    [CustomObfuscation(rename=false)]
    public override Action<int, ControllerDataUpdater> GetInputDataUpdateDelegate()
    {
        return _updateControllerDataCached;
    }

    [CustomObfuscation(rename=false)]
    public override void UpdateControllerData(int inputManagerId, ControllerDataUpdater data)
    {
        // The search is linear over _joystickCount and uses the first wrapper whose inputManagerId
        // matches. An unknown ID leaves data untouched.
        if (!_handleJoysticks) return;
        for (int i = 0; i < _joystickCount; i++)
        {
            // Because AssignIds sorts the list by inputManagerId, IDs usually track list
            // positions, but the match is made on the ID and never on the index.
            if (_joysticks[i].inputManagerId == inputManagerId) {
                _joysticks[i].FillData(data);
                return;
            }
        }
    }

    [CustomObfuscation(rename=false)]
    public override void SystemDeviceConnected()
    {
        if (_handleJoysticks)
        {
            // Only the flag is set here. The actual rescan happens in the next Update.
            _handleSystemDeviceChange = true;
        }
        // Listeners are told about the system change even when joysticks are not handled.
        if (_SystemDeviceConnectedEvent != null) _SystemDeviceConnectedEvent.Invoke();
    }

    [CustomObfuscation(rename=false)]
    public override void SystemDeviceDisconnected()
    {
        if (_handleJoysticks)
        {
            _handleSystemDeviceChange = true;
        }
        // Disconnections take the same path as connections: the next Update rescans and compares
        // the connected devices with the current list.
        if (_SystemDeviceDisconnectedEvent != null) _SystemDeviceDisconnectedEvent.Invoke();
    }

    [CustomObfuscation(rename=false)]
    public override void SetUnityJoystickId(int joystickId, int unityJoystickId)
    {
    }

    [CustomObfuscation(rename=false)]
    public override Rewired.Interfaces.IUnifiedMouseSource GetUnifiedMouseSource()
    {
        return null;
    }

    [CustomObfuscation(rename=false)]
    public override Rewired.Interfaces.IUnifiedKeyboardSource GetUnifiedKeyboardSource()
    {
        return null;
    }

    /// <summary>
    /// Creates Joystick objects for connected joysticks and assigns IDs.
    /// </summary>
    private void UpdateJoysticks() {
        // Rebuilds from the source's current joystick list. Initialize uses this entry point,
        // while HandleDeviceChange passes a list it has already fetched.
        UpdateJoysticks(GetConnectedJoysticks());
    }

    /// <summary>
    /// Creates Joystick objects for connected joysticks and assigns IDs.
    /// </summary>
    private void UpdateJoysticks(IList<IJoystick> connectedJoysticks)
    {
        // Keep the previous joysticks to carry over IDs and to detect connection changes
        List<JoystickController> previousJoysticks = _joysticks;
        // The old list and count are kept so that IDs can be carried over and the connect and
        // disconnect differences computed. Both are null and 0 on the first call.
        int previousJoystickCount = _joystickCount;

        // A new list is built on every call instead of editing the old one, so the previous list
        // stays intact for ID matching and event diffing.
        _joysticks = new List<JoystickController>();
        int numConnected = connectedJoysticks.Count;
        int joystickCount = 0;

        // Create joysticks
        for (int i = 0; i < numConnected; i++) {
            // Null entries from the source are skipped and not counted, so joystickCount can be
            // smaller than numConnected.
            if (connectedJoysticks[i] == null) continue;

            IJoystick joystick = connectedJoysticks[i];
            IDeviceUpdater device = (IDeviceUpdater)joystick;

            // Create a Joystick wrapper object
            var wrapper = new JoystickController(_getHardwareJoystickMap_InputManager);
            wrapper.Joystick = joystick;

            wrapper.DeviceInstanceGuid = device.InstanceGuid;
            wrapper.InstanceName = device.ProductName;
            wrapper.ProductName = device.ProductName;
            wrapper.HardwareName = device.HardwareName;
            wrapper.PidVid = device.PidVid;
            wrapper.ProductId = device.ProductId;
            wrapper.DeviceVersion = device.DeviceVersion;
            wrapper.HardwareKind = device.DeviceKind;
            // SortKey takes the source's own joystick ID. AssignIds sorts by it first, so wrappers
            // are matched and given IDs in that order.
            wrapper.SortKey = joystick.JoystickId;
            wrapper.HardwareAxisCount = joystick.AxisCount;
            wrapper.HardwareButtonCount = joystick.ButtonCount;
            wrapper.HardwareHatCount = joystick.HatCount;
            wrapper.IsBluetoothDevice = device.IsBluetoothDevice;
            wrapper.SupportsVibration = device.SupportsVibration;
            wrapper.LocalVibrationMotorCount = device.VibrationMotorCount;
            wrapper.extension = device.Extension;
            // The device is acquired before ConfigureFromMap, because ConfigureFromMap finishes by
            // calling Update, which already reads the device.
            device.Acquire();

            // Loads the hardware map, sets the final axis and button counts and StableGuid, and
            // allocates the value arrays. ID matching later relies on StableGuid and the hardware
            // counts set here.
            wrapper.ConfigureFromMap();

            _joysticks.Add(wrapper);
            joystickCount++;
        }
        // After AssignIds the wrappers carry their final IDs, so the update-info events below
        // report settled values.
        _joystickCount = joystickCount;

        // Assign joystick IDs
        AssignIds(previousJoystickCount, joystickCount, previousJoysticks, _joysticks);

        // Allow others to respond to the updated controller info
        for (int i = 0; i < joystickCount; i++) {
            // One info event is raised per wrapper in the new list, whether or not its device was
            // connected before.
            if (_UpdateControllerInfoEvent != null) _UpdateControllerInfoEvent.Invoke(new UpdateControllerInfoEventArgs(_joysticks[i]));
        }

        // Send disconnected events for joysticks that are gone, then connected events for new ones
        SendConnectionEvents(previousJoysticks, _joysticks, false);
        // The disconnected pass walks the old list against the new one and the connected pass
        // walks the new list against the old one, both matching by instance GUID. On the first
        // call the old list is null, so every wrapper is reported as connected.
        SendConnectionEvents(_joysticks, previousJoysticks, true);
    }

    /// <summary>
    /// Reads each wrapper's mapped axes and buttons into its own arrays. UpdateControllerData later
    /// copies those arrays out.
    /// </summary>
    private void UpdateJoystickValues() {
        for (int i = 0; i < _joystickCount; i++) {
            JoystickController joystick = _joysticks[i];
            if (joystick == null) continue;
            joystick.Update();
        }
    }

    private IList<IJoystick> GetConnectedJoysticks() {
        // Asks the source for its joysticks as IJoystick. Entries may be null, and every caller
        // skips them.
        return _inputSource.GetJoysticks<IJoystick>();
    }

    /// <summary>
    /// IDs are assigned in stages, each one only touching wrappers whose inputManagerId is still
    /// -1. First come matches from the previous list by instance GUID, then by stable GUID. Next
    /// come registry matches in the same two modes. Any wrapper still unmatched gets the lowest
    /// free inputManagerId and a new rewired ID. Finally the list is sorted by inputManagerId.
    /// </summary>
    private void AssignIds(int existingJoystickCount, int newJoystickCount, List<JoystickController> existingJoysticks, List<JoystickController> newJoysticks) {
        if (newJoystickCount > 0) {
            // Sort before assigning IDs
            newJoysticks.Sort(JoystickController.CompareBySortKey);
        }

        // Carry over IDs from previously connected joysticks
        if (existingJoystickCount > 0 && newJoystickCount > 0) {
            // The instance GUID pass runs first, so that when two identical devices are
            // reconnected, each keeps its own IDs before the looser stable GUID pass can pair
            // them.
            RestoreIds(newJoystickCount, newJoysticks, existingJoystickCount, existingJoysticks, JoystickRegistry.GuidMatchMode.ByInstanceGuid);
            RestoreIds(newJoystickCount, newJoysticks, existingJoystickCount, existingJoysticks, JoystickRegistry.GuidMatchMode.ByStableGuid);
        }

        // Reuse IDs from joysticks seen before
        AssignRegisteredIds(newJoystickCount, newJoysticks, JoystickRegistry.GuidMatchMode.ByInstanceGuid);
        // The registry covers joysticks that are absent from the previous list, such as a device
        // unplugged during an earlier rebuild and now back.
        AssignRegisteredIds(newJoystickCount, newJoysticks, JoystickRegistry.GuidMatchMode.ByStableGuid);

        for (int i = 0; i < newJoystickCount; i++) {

            // Get the joystick
            JoystickController _joystick = newJoysticks[i];
            // Wrappers that already got an ID from an earlier stage are skipped, so only unmatched
            // ones take new IDs.
            if (_joystick == null || _joystick.inputManagerId >= 0) continue;

            // Assign Input Manager ID
            _joystick.inputManagerId = FindFirstFreeInputManagerId(newJoysticks);

            // Assign a new Rewired ID
            _joystick.rewiredId = _getNewJoystickId.Invoke();

            // Remember the joystick
            _joystickRegistry.Register(_joystick);
        }

        // Sort the joysticks by Input Manager ID
        newJoysticks.Sort(JoystickController.CompareByInputManagerId);
    }

    /// <summary>
    /// Returns false when any non-null wrapper in the list already uses manId. The wrapper being
    /// assigned still holds -1, so it never blocks a non-negative ID.
    /// </summary>
    private bool IsInputManagerIdFree(List<JoystickController> list, int manId) {
        int count = list.Count;
        for (int i = 0; i < count; i++) {
            if(list[i] != null && list[i].inputManagerId == manId) return false;
        }
        return true;
    }

    /// <summary>
    /// Finds the smallest non-negative ID that no wrapper in the list holds. For held IDs {0, 1,
    /// 3}, it tests 0 and 1, finds both taken, and returns 2. Unassigned wrappers hold -1, so they
    /// never block an ID.
    /// </summary>
    private int FindFirstFreeInputManagerId(List<JoystickController> list) {
        int manId = 0;
        while(true) {
            bool foundMatch = false;
            int count = list.Count;
            for(int i = 0; i < count; i++) {
                if(list[i] == null) continue;
                if(list[i].inputManagerId == manId) {
                    foundMatch = true;
                    break;
                }
            }

            if(!foundMatch) return manId;
            manId++;
        }
    }

    /// <summary>
    /// Checks rewired IDs across the whole list, so a previous joystick or record whose ID has
    /// already been handed to another wrapper is not used a second time.
    /// </summary>
    private bool ContainsRewiredId(List<JoystickController> list, int idToFind) {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++) {
            if(list[i].rewiredId == idToFind) return true;
        }
        return false;
    }

    /// <summary>
    /// Each unassigned wrapper takes the IDs and state of the first previous joystick that scores
    /// high enough and whose rewired ID is not yet used in the new list. It is then registered so
    /// the registry follows the carried-over IDs.
    /// </summary>
    private void RestoreIds(int count, List<JoystickController> list, int previousCount, List<JoystickController> previousJoysticks, JoystickRegistry.GuidMatchMode matchMode) {
        // The instance pass demands a score of 2 and the stable pass a score of 1. With matching
        // hardware counts, a different instance GUID but the same StableGuid scores 1, so it is
        // accepted only in the second pass.
        int min = matchMode == JoystickRegistry.GuidMatchMode.ByInstanceGuid ? 2 : 1;
        for (int i = 0; i < count; i++) {
            JoystickController joystick = list[i];
            if (joystick == null || joystick.inputManagerId >= 0) continue; // inputManager already assigned
            for (int j = 0; j < previousCount; j++) {
                JoystickController previousJoystick = previousJoysticks[j];
                if(previousJoystick == null) continue;
                if(ContainsRewiredId(list, previousJoystick.rewiredId)) continue;
                if(joystick.MatchScore(previousJoystick) < min) continue; // Not enough matching properties

                // This copies the inputManagerId as well, which removes the wrapper from later
                // stages that only handle unassigned wrappers.
                joystick.CopyStateFrom(previousJoystick);
                _joystickRegistry.Register(joystick);
                break;
            }
        }
    }

    /// <summary>
    /// For each unassigned wrapper, looks up a registry record in the given mode. If the stored
    /// inputManagerId is taken by another wrapper in this list, the lowest free ID replaces it both
    /// on the wrapper and in the record.
    /// </summary>
    private void AssignRegisteredIds(int existingJoystickCount, List<JoystickController> existingJoysticks, JoystickRegistry.GuidMatchMode matchMode) {
        for (int i = 0; i < existingJoystickCount; i++) {
            // Get the joystick
            JoystickController _joystick = existingJoysticks[i];

            if(_joystick == null || _joystick.inputManagerId >= 0) continue;

            // Get the stored record
            var record = _joystickRegistry.FindRecord(_joystick, matchMode);
            // A record is skipped when its rewired ID already belongs to a wrapper in this list,
            // so two connected joysticks never share one rewired ID through the registry.
            if(record == null || ContainsRewiredId(existingJoysticks, record.RewiredId)) continue;

            // Assign an ID
            int id = record.InputManagerId;
            // Records that were stored before their joystick got an inputManagerId hold -1 and are
            // not reused.
            if(id < 0) continue;
            if(!IsInputManagerIdFree(existingJoysticks, id)) { // Check if there is an existing joystick sharing this same ID
                id = FindFirstFreeInputManagerId(existingJoysticks); // Find the first available inputManagerId
                record.InputManagerId = id;
            }
            _joystick.inputManagerId = id;
            _joystick.rewiredId = record.RewiredId;
            // Registering again refreshes the record with this wrapper's current instance GUID and
            // any changed inputManagerId.
            _joystickRegistry.Register(_joystick);
        }
    }

    /// <summary>
    /// Runs inside Update when the flag is set. The list is rebuilt only if the set of instance
    /// GUIDs really differs, which avoids reacquiring devices and re-sending events on
    /// notifications that changed nothing.
    /// </summary>
    private void HandleDeviceChange()
    {
        // Get list of connected joystick devices
        IList<IJoystick> connectedJoysticks = GetConnectedJoysticks();

        // Joystick connections
        if (HasJoystickChanges(connectedJoysticks)) UpdateJoysticks(connectedJoysticks);

        // The flag is cleared even when no change was found, so one notification leads to at most
        // one rescan.
        _handleSystemDeviceChange = false;
    }

    /// <summary>
    /// Reports a change when a connected device's instance GUID is missing from _joysticks, or when
    /// a wrapper's GUID is missing from the connected list. A device that was swapped for another
    /// with a new GUID is therefore caught by the first loop.
    /// </summary>
    private bool HasJoystickChanges(IList<IJoystick> connectedJoysticks) {
        // Check newly connected
        int ccc = connectedJoysticks.Count;
        for (int i = 0; i < ccc; i++) {
            if(connectedJoysticks[i] == null) continue;
            if(!IsJoystickKnown(((IDeviceUpdater)connectedJoysticks[i]).InstanceGuid)) return true;
        }

        // Check existing ones for disconnections
        int count = _joysticks.Count;
        for (int i = 0; i < count; i++) {
            if(_joysticks[i] != null && !ContainsJoystick(connectedJoysticks, _joysticks[i].DeviceInstanceGuid)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches on instance GUID only, which is the same key that SendConnectionEvents uses.
    /// </summary>
    private bool IsJoystickKnown(Guid instanceGuid) {
        int count = _joysticks.Count;
        for (int i = 0; i < count; i++) {
            if (_joysticks[i] != null && _joysticks[i].DeviceInstanceGuid == instanceGuid) return true;
        }
        return false;
    }

    private bool ContainsJoystick(IList<IJoystick> list, Guid joystickInstanceGuid) {
        int count = list.Count;
        for (int i = 0; i < count; i++) {
            if (list[i] == null) continue;
            if(((IDeviceUpdater)list[i]).InstanceGuid == joystickInstanceGuid) return true;
        }
        return false;
    }

    /// <summary>
    /// Raises one event for each wrapper in joysticks whose instance GUID is absent from
    /// otherJoysticks. A null joysticks list produces no events, and a null otherJoysticks list
    /// makes every wrapper count as absent.
    /// </summary>
    private void SendConnectionEvents(List<JoystickController> joysticks, List<JoystickController> otherJoysticks, bool connected) {
        if (joysticks == null) return;
        int count = joysticks.Count;
        int otherCount = otherJoysticks != null ? otherJoysticks.Count : 0;
        for (int i = 0; i < count; i++) {
            JoystickController joystick = joysticks[i];
            if (joystick == null) continue;
            bool found = false;
            for (int j = 0; j < otherCount; j++) {
                JoystickController other = otherJoysticks[j];
                if (other == null || joystick.DeviceInstanceGuid != other.DeviceInstanceGuid) continue;
                found = true;
                break;
            }
            if (found) continue;
            SendConnectionEvent(joysticks[i], connected);
        }
    }

    /// <summary>
    /// A connect event carries a full bridged controller built from the wrapper. A disconnect event
    /// carries only the rewired ID, which is why the wrappers of the old list must still hold their
    /// IDs when it runs.
    /// </summary>
    private void SendConnectionEvent(JoystickController joystick, bool connected)
    {
        if (connected) {
            if(_DeviceConnectedEvent != null) _DeviceConnectedEvent.Invoke(joystick.ToBridgedController());
            return;
        }

        if (_DeviceDisconnectedEvent != null) _DeviceDisconnectedEvent.Invoke(joystick.ToControllerDisconnectedEventArgs());
    }

    /// <summary>
    /// A change raised by the input source is treated as a connection. It sets the rescan flag and
    /// fires the connected event through SystemDeviceConnected.
    /// </summary>
    private void OnDeviceChanged() {
        if (_handleJoysticks) _handleSystemDeviceChange = true;
        SystemDeviceConnected();
    }

    /// <summary>
    /// Wraps one physical joystick. It holds the identity used for matching, the hardware map, and
    /// the mapped value arrays that Update fills and FillData copies out. A new wrapper starts with
    /// both IDs at -1, meaning unassigned.
    /// </summary>
    private class JoystickController : Rewired.Interfaces.IInputManagerJoystick, Rewired.Interfaces.IInputManagerJoystickPublic
    {
        private const InputPlatform LinuxPlatform = InputPlatform.Linux;
        private const HatAxisDirection HatVerticalAxis = HatAxisDirection.Vertical;
        private const HatAxisDirection HatHorizontalAxis = HatAxisDirection.Horizontal;
        private const HatType EightWayHat = HatType.EightWay;

        public Guid ControllerTypeGuid;
        public string RawControllerName;
        public IJoystick Joystick;
        public InputKind HardwareKind;
        public string InstanceName;
        public string ProductName;
        public string HardwareName;
        public int ProductId;
        public int DeviceVersion;
        public Guid DeviceInstanceGuid;
        public PidVid PidVid;
        /// <summary>
        /// A hash of the hardware name plus the product GUID. It does not depend on the device
        /// instance, so two units of the same model share it, and it is the looser key used in the
        /// second matching pass.
        /// </summary>
        public Guid StableGuid;
        /// <summary>
        /// Set from the source's joystick ID. It only orders wrappers before IDs are assigned.
        /// </summary>
        public int SortKey;
        public int AxisCount;
        public int ButtonCount;
        /// <summary>
        /// Raw counts reported by the device. AxisCount and ButtonCount hold the counts after
        /// mapping, and the array sizes follow those.
        /// </summary>
        public int HardwareAxisCount;
        public int HardwareButtonCount;
        public int HardwareHatCount;
        public bool IsBluetoothDevice;
        public bool SupportsVibration;
        public int LocalVibrationMotorCount;
        /// <summary>
        /// Mapped values, sized by AxisCount and ButtonCount in ConfigureFromMap. FillData expects
        /// the receiving data object to have exactly these sizes.
        /// </summary>
        private float[] _axisValues;
        private bool[] _buttonValues;

        private HardwareJoystickMap_InputManager _hardwareMap;
        private Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> _getHardwareJoystickMap_InputManager;
        private bool _isUnknownController;
        private bool _hasReceivedInput;
        private Rewired.Controller.Extension _extension;

        [CustomObfuscation(rename=false)]
        public int rewiredId { get; set;  }

        [CustomObfuscation(rename=false)]
        public int inputManagerId { get; set; }

        [CustomObfuscation(rename=false)]
        public string name {
            get {
                // When the map reports the literal name "Unknown Controller", the device's product
                // name is shown instead.
                return RawControllerName != "Unknown Controller" ? RawControllerName : ProductName;
            }
        }

        [CustomObfuscation(rename=false)]
        public Nullable<long> systemId {
            get {
                // An unassigned wrapper (inputManagerId -1) has no system ID, so this returns null
                // for it.
                return inputManagerId >= 0 ? new Nullable<long>(inputManagerId) : new Nullable<long>();
            }
        }
        [CustomObfuscation(rename=false)]
        public int unityId { get { return 0; } }

        [CustomObfuscation(rename=false)]
        public Guid instanceGuid { get { return DeviceInstanceGuid; } }

        /// <summary>
        /// Both GUID properties return the instance GUID.
        /// </summary>
        [CustomObfuscation(rename=false)]
        public Guid persistentGuid { get { return instanceGuid; } }

        [CustomObfuscation(rename=false)]
        public Rewired.Controller.Extension extension { get { return _extension; } set { _extension = value; } }

        [CustomObfuscation(rename=false)]
        public void SetVibration(float amount, int motorIndex)
        {
            ((IDeviceUpdater)Joystick).SetVibration(motorIndex, amount, false);
        }

        [CustomObfuscation(rename=false)]
        public void StopVibration()
        {
            ((IDeviceUpdater)Joystick).StopVibration();
        }

        public JoystickController(Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager)
        {
            _getHardwareJoystickMap_InputManager = getHardwareJoystickMap_InputManager;

            // -1 marks the wrapper as unassigned. Every stage of AssignIds tests inputManagerId >=
            // 0 to skip wrappers that already have IDs.
            this.inputManagerId = -1;
            this.rewiredId = -1;
        }

        public void ConfigureFromMap()
        {
            // The same hardware name and product GUID always yield the same StableGuid, so this
            // key survives a new instance GUID on reconnect.
            StableGuid = Rewired.Utils.MiscTools.CreateGuidHashSHA1(HardwareName + PidVid.ToProductGuid());

            AxisCount = HardwareAxisCount;
            // Provisional counts, with each hat counted as 8 buttons: 12 buttons and 1 hat give
            // 20. LoadHardwareMap replaces both counts with the map's own counts.
            ButtonCount = HardwareButtonCount + HardwareHatCount * 8;

            LoadHardwareMap();

            ControllerTypeGuid = _hardwareMap.hardwareMapIdentifier.guid;
            RawControllerName = _hardwareMap.controllerName;
            // An empty map GUID marks the controller as unknown, which makes
            // CreateUnknownControllerHats supply hat definitions.
            _isUnknownController = ControllerTypeGuid == Guid.Empty;

            _axisValues = new float[AxisCount];
            _buttonValues = new bool[ButtonCount];
            // The arrays are allocated from the final counts, then filled once so the first
            // FillData already has current values.
            Update();
        }

        public void CopyStateFrom(JoystickInputManager.JoystickController joystick)
        {
            if (joystick == null) return;

            // Takes both IDs from the previous wrapper, which also marks this one as assigned.
            inputManagerId = joystick.inputManagerId;
            rewiredId = joystick.rewiredId;

            int count;

            // Only the overlapping prefix is copied. For example, with 20 buttons here and 16
            // before, buttons 0 to 15 are copied and 16 to 19 keep their fresh readings.
            count = Rewired.Utils.MathTools.Min(_buttonValues.Length, joystick._buttonValues.Length);
            for (int i = 0; i < count; i++)
            {
                this._buttonValues[i] = joystick._buttonValues[i];
            }

            count = Rewired.Utils.MathTools.Min(_axisValues.Length, joystick._axisValues.Length);
            for (int i = 0; i < count; i++)
            {
                this._axisValues[i] = joystick._axisValues[i];
            }

            _hasReceivedInput = joystick._hasReceivedInput;
        }

        [CustomObfuscation(rename=false)]
        public void Update()
        {
            // Axes are read before buttons. The received-input flag is checked after both.
            UpdateAxes();

            UpdateButtons();

            // Once a device has received input, the flag stays set for the wrapper's lifetime
            // and is carried over by CopyStateFrom.
            if (!_hasReceivedInput && Joystick.HasReceivedInput) _hasReceivedInput = true;
        }

        [CustomObfuscation(rename=false)]
        public void FillData(ControllerDataUpdater dataUpdater)
        {
            // The data object must have the same axis and button counts as this wrapper. Any
            // difference throws instead of copying partial data.
            if (AxisCount != dataUpdater.axisCount || ButtonCount != dataUpdater.buttonCount) throw new Exception("This controller signature does not match the data object!");

            for (int i = 0; i < AxisCount; i++) {
                dataUpdater.axisValues[i] = _axisValues[i];
            }
            for (int i = 0; i < ButtonCount; i++) {
                dataUpdater.buttonValues[i] = _buttonValues[i];
            }

            // Once set, the flag is passed on even when no element changed this frame.
            if (_hasReceivedInput && !dataUpdater.hasReceivedInput) dataUpdater.hasReceivedInput = true;
        }

        public int MatchScore(JoystickInputManager.JoystickController joystick)
        {
            // An equal rewired ID scores 2 before the hardware counts are checked. Otherwise axis,
            // button and hat counts must all be equal; then a matching instance GUID scores 2, a
            // matching StableGuid only 1, and anything else 0.
            if (joystick.rewiredId == rewiredId) return 2;
            if (HardwareAxisCount != joystick.HardwareAxisCount) return 0;
            if (HardwareButtonCount != joystick.HardwareButtonCount) return 0;
            if (HardwareHatCount != joystick.HardwareHatCount) return 0;
            if (joystick.DeviceInstanceGuid == DeviceInstanceGuid) return 2;
            if (joystick.StableGuid == StableGuid) return 1;
            return 0;
        }

        private Rewired.BridgedControllerHWInfo CreateHardwareInfo()
        {
            Rewired.BridgedControllerHWInfo info = new Rewired.BridgedControllerHWInfo();
            FillHardwareInfo(info);
            return info;
        }

        [CustomObfuscation(rename=false)]
        public Rewired.BridgedController ToBridgedController()
        {
            Rewired.BridgedController controller = new Rewired.BridgedController();
            FillHardwareInfo(controller);
            return controller;
        }

        [CustomObfuscation(rename=false)]
        public Rewired.ControllerDisconnectedEventArgs ToControllerDisconnectedEventArgs()
        {
            return new Rewired.ControllerDisconnectedEventArgs(rewiredId);
        }

        private void UpdateAxes()
        {
            // Get the input platform
            InputPlatform platform;
            // With no mapped axes there is nothing to fill, and the map is not touched.
            if (AxisCount <= 0) return;

            platform = _hardwareMap.map.platform;

            // Update axes
            Linux customMap;
            // Only Linux-platform maps are read. For any other map platform the axis values stay
            // as they were.
            if (platform == LinuxPlatform) {
                customMap = (Linux)_hardwareMap.map;
                // Map element i writes mapped axis i, so the order of the map's axis list fixes
                // the output index.
                var axes = customMap.Axes_orig;
                if (axes == null) return;
                for (int i = 0; i < axes.Length; i++) {
                    UpdateAxis(axes[i], i);
                }
            } else {
                return;
            }
        }

        // Updates the button values.
        private void UpdateButtons()
        {
            // Get the input platform
            InputPlatform platform;
            if (ButtonCount <= 0) return;

            platform = _hardwareMap.map.platform;

            // Update buttons
            if (platform == LinuxPlatform) {
                Linux customMap = (Linux)_hardwareMap.map;
                var buttons = customMap.Buttons_orig;
                if (buttons == null) return;
                for (int i = 0; i < buttons.Length; i++) {
                    UpdateButton(buttons[i], i);
                }
            } else {
                return;
            }
        }

        private void UpdateAxis(Linux.Axis element, int index)
        {
            // A map listing more axes than AxisCount throws here, so the map and the counts loaded
            // from it have to agree.
            if (index >= AxisCount) throw new Exception("Number of axes in hardware map does not match number of axes found in controller!");
            _axisValues[index] = ReadAxisElement(element);
        }

        private void UpdateButton(Linux.Button element, int index)
        {
            // Like UpdateAxis, this throws when the map lists more buttons than ButtonCount.
            if (index >= ButtonCount) throw new Exception("Number of buttons in hardware map does not match number of buttons found in controller!");
            _buttonValues[index] = ReadButtonElement(element);
        }

        // Returns the value of the element.
        private float ReadAxisElement(Linux.Axis element)
        {
            // Turns one map element into an axis value. The source can be a raw axis read
            // directly, a button read as 0 or ±1, or a hat converted per direction. Indices
            // outside the device's counts, or at or above the fixed limits 56, 256 and 4, read as
            // 0.
            if (element.sourceType == ElementSourceType.Axis) {
                // Process Axis
                int axisId = element.sourceAxis;
                if (axisId < 0 || axisId >= HardwareAxisCount) return 0.0f;
                if (axisId >= 56) return 0.0f;
                return Joystick.GetAxisValue(axisId);
            }

            if (element.sourceType == ElementSourceType.Button) {
                int buttonId = element.sourceButton;
                if (buttonId < 0 || buttonId >= HardwareButtonCount) return 0.0f;
                if (buttonId >= 256) return 0.0f;
                bool val = Joystick.GetButtonValue(buttonId);
                if(!val) return 0.0f;
                // A pressed button gives +1 for a positive contribution and -1 otherwise. A
                // released button gives 0.
                return element.buttonAxisContribution == Pole.Positive ? 1.0f : -1.0f;
            }

            if (element.sourceType == ElementSourceType.Hat) {
                int hat = element.sourceHat;
                if (hat < 0 || hat >= HardwareHatCount) return 0.0f;
                if (hat >= 4) return 0.0f;

                int hatValue = Joystick.GetHatValue(hat);
                // A negative hat value means nothing is pressed, so the axis reads 0.
                if (hatValue < 0) return 0.0f; // nothing pressed

                // Any direction other than horizontal is read as the vertical component of the
                // hat.
                float value = HatToAxisValue(hatValue, element.sourceHatDirection == HatHorizontalAxis ? HatHorizontalAxis : HatVerticalAxis);

                // Return 0 if value on wrong side of the range
                if (element.sourceHatRange != AxisRange.Full) {
                    // A range of Positive keeps only values of 0 or more, and any other non-full
                    // range keeps only values of 0 or less. For example, a hat pushed down gives
                    // -1 vertically, and a Positive-range element then reads 0.
                    if (element.sourceHatRange == AxisRange.Positive) {
                        if (value < 0) return 0.0f;
                    } else {
                        if (value > 0) return 0.0f;
                    }
                }

                // Invert, if needed
                if (element.invert) value *= -1;

                // Inversion is applied after the range filter, so a Positive-range element that is
                // inverted yields 0 or -1.
                return value;
            }

            return 0.0f;
        }

        // Returns the value of the element.
        private bool ReadButtonElement(Linux.Button element)
        {
            // Turns one map element into a button state. The source can be a raw button (with
            // optional blocking buttons and button combinations), an axis beyond its dead zone on
            // the chosen side, or one hat direction.
            int i;

            if (element.sourceType == ElementSourceType.Button) {
                // Check ignore if buttons active
                if (element.ignoreIfButtonsActive) {
                    // If any listed blocking button is down, the element reads false, whatever its
                    // own source says.
                    for (i = 0; i < element.ignoreIfButtonsActiveButtons.Length; i++) {
                        if (Joystick.GetButtonValue(element.ignoreIfButtonsActiveButtons[i])) return false; // An ignored button is pressed - return false immediately
                    }
                }

                // Multiple buttons?
                if (element.requireMultipleButtons) {
                    // Check if all buttons are pressed
                    bool required = false;
                    // Every listed button must be down. An empty list leaves required false, so
                    // such an element never reads as pressed.
                    for (i = 0; i < element.requiredButtons.Length; i++) {
                        if (!Joystick.GetButtonValue(element.requiredButtons[i])) return false;
                        required = true;
                    }
                    return required;
                }

                // Get button
                int button = element.sourceButton;
                if (button < 0 || button >= HardwareButtonCount) return false;
                if (button >= 256) return false;
                return Joystick.GetButtonValue(button);
            }

            if (element.sourceType == ElementSourceType.Axis) {
                int axis = element.sourceAxis;
                if (axis < 0 || axis >= HardwareAxisCount) return false;
                if (axis >= 56) return false;

                float axisValue = Joystick.GetAxisValue(axis);
                // Values within the dead zone read false. With a dead zone of 0.2, a value of -0.5
                // passes this check.
                if (Rewired.Utils.MathTools.Abs(axisValue) <= element.axisDeadZone) return false;
                if (element.sourceAxisPole == Pole.Positive) {
                    // Past the dead zone, the positive pole is pressed for positive values and the
                    // negative pole for negative ones. So -0.5 gives false for Positive and true
                    // for Negative.
                    return !(axisValue < 0);
                }
                return !(axisValue > 0);
            }

            if (element.sourceType == ElementSourceType.Hat) {
                int hat = element.sourceHat;
                if (hat < 0 || hat >= HardwareHatCount) return false;
                if (hat >= 4) return false;

                // Directions run clockwise from Up as indices 0 to 7, and IsHatDirectionPressed
                // compares them with raw hat values.
                switch (element.sourceHatDirection) { // Hat direction
                    case HatDirection.Up:
                        return IsHatDirectionPressed(Joystick.GetHatValue(hat), 0, element.sourceHatType);
                    case HatDirection.UpRight:
                        return IsHatDirectionPressed(Joystick.GetHatValue(hat), 1, element.sourceHatType);
                    case HatDirection.Right:
                        return IsHatDirectionPressed(Joystick.GetHatValue(hat), 2, element.sourceHatType);
                    case HatDirection.DownRight:
                        return IsHatDirectionPressed(Joystick.GetHatValue(hat), 3, element.sourceHatType);
                    case HatDirection.Down:
                        return IsHatDirectionPressed(Joystick.GetHatValue(hat), 4, element.sourceHatType);
                    case HatDirection.DownLeft:
                        return IsHatDirectionPressed(Joystick.GetHatValue(hat), 5, element.sourceHatType);
                    case HatDirection.Left:
                        return IsHatDirectionPressed(Joystick.GetHatValue(hat), 6, element.sourceHatType);
                    case HatDirection.UpLeft:
                        return IsHatDirectionPressed(Joystick.GetHatValue(hat), 7, element.sourceHatType);
                    default:
                        return false;
                }
            }

            return false;
        }

        private bool IsHatDirectionPressed(int val, int hatDir, HatType hatType) {

            // A negative raw hat value means the hat is released.
            if (val < 0) return false; // nothing pressed

            // For controllers the map marks as unknown, a library helper can reject this direction
            // (the element then reads false) or change the hat type through the ref parameter.
            if (_hardwareMap.isUnknownController) {
                if (Rewired.Utils.InputTools.HandleForced4WayHatsOnUnknownControllers(hatDir, ref hatType) == false) return false; // wrong hat type
            }

            // The raw value expected for this direction is its index times 4500. For example,
            // Right (index 2) expects 9000.
            int match = 4500 * hatDir;

            // An eight-way hat needs an exact value. Up-right (4500) therefore does not count as
            // Up.
            if (hatType == EightWayHat && val != match) return false;

            int wrapLimit, tolerance;
            // A four-way hat accepts values strictly within 9000 of the target. Right (9000) is
            // pressed for 4500 and 13500 but not for 0 or 18000.
            if (hatType != EightWayHat) {
                wrapLimit = 27000;
                tolerance = 9000;
            } else {
                wrapLimit = 31500;
                tolerance = 4500;
            }

            // For Up, values near the top of the range are shifted down by 36000 so they sit just
            // below 0. With four-way, 31500 becomes -4500, which lies inside -9000 to 9000, so
            // up-left counts as Up.
            if (hatDir == 0 && val > wrapLimit) val -= 36000;

            return val < match + tolerance && val > match - tolerance;
        }

        // Returns the axis value of a hat.
        private float HatToAxisValue(int value, HatAxisDirection direction)
        {
            // Converts a raw hat value into -1, 0 or 1 along one axis. A negative value means
            // released and gives 0.
            if (value < 0) return 0.0f; // nothing pressed
            if (direction == HatVerticalAxis) {
                // Vertical: 0, 4500 and 31500 give 1, values strictly between 9000 and 27000 give
                // -1, and exactly 9000 or 27000 (pure right or left) give 0.
                if (value > 27000) return 1.0f;
                if (value < 9000) return 1.0f;
                if (value > 9000 && value < 27000) return -1.0f;
            } else {
                // Horizontal: values from 4500 to 13500 give 1, values above 18000 give -1, and 0
                // and 18000 (pure up or down) give 0.
                if (value > 0 && value < 18000) return 1.0f;
                if (value > 18000) return -1.0f;
            }
            return 0.0f;
        }

        private Rewired.ControlDeviceType ToDeviceType(InputKind deviceType) {
            // Maps the source's input kind to a device type. Any kind not listed maps to Other.
            if(deviceType == InputKind.Button) return ControlDeviceType.Button;
            // Unknown has its own mapping; any kind not listed maps to Other.
            if(deviceType == InputKind.Unknown) return ControlDeviceType.Unknown;
            if(deviceType == InputKind.Axis) return ControlDeviceType.Axis;
            if(deviceType == InputKind.Hat) return ControlDeviceType.Hat;
            return ControlDeviceType.Other;
        }

        /// <summary>
        /// Gets the map through the manager's callback, using a hardware description of this
        /// wrapper. Once a map is found, it can replace the controller name and sets the final axis
        /// and button counts.
        /// </summary>
        private void LoadHardwareMap()
        {
            // Get a hardware map
            _hardwareMap = _getHardwareJoystickMap_InputManager.Invoke(CreateHardwareInfo());

            // No hardware map for this device
            if (_hardwareMap == null) {
                Rewired.Logger.LogError("Default hardware map not found!");
                return;
            }

            // Get the names
            if (_hardwareMap.useSystemName && !string.IsNullOrEmpty(HardwareName)) {
                // Runs of whitespace collapse to one space before trimming, so "  Pad\t\tX  "
                // becomes "Pad X". A name that is only whitespace leaves the map's name unchanged.
                string name = Regex.Replace(HardwareName, @"\s+", " ");
                name = name.Trim();
                if(!string.IsNullOrEmpty(name)) _hardwareMap.controllerName = name;
            }

            // Get axes and buttons
            AxisCount = _hardwareMap.axisCount; // All axes
            ButtonCount = _hardwareMap.buttonCount; // All buttons
        }

        private string GetHardwareIdentifier()
        {
            // The identifier joins the current platform, the source type, the product name, the
            // product ID and the product GUID into one string, which the library helper then
            // formats.
            return Rewired.Utils.InputTools.FormatHardwareIdentifierString(string.Format("{0}{1}{2}{3}{4}", Rewired.ReInput.currentPlatform.ToString(), this.Joystick.SourceType, ProductName, ProductId, PidVid.ToProductGuid()));
        }

        private void FillHardwareInfo(Rewired.BridgedControllerHWInfo info)
        {
            info.inputManagerSource = LinuxInputSource;
            info.inputSource = this.Joystick.SourceType;
            info.deviceType = ToDeviceType(HardwareKind);
            info.hardwareIdentifier = GetHardwareIdentifier();
            info.hardwareAxisCount = HardwareAxisCount;
            info.hardwareButtonCount = HardwareButtonCount;
            info.hardwareHatCount = HardwareHatCount;
            info.hw_productName = ProductName;
            info.hw_deviceGuid = DeviceInstanceGuid;
            info.hw_productId = ProductId;
            info.hw_pidVid = PidVid;
            info.hw_isBluetoothDevice = IsBluetoothDevice;
            // The hardware name fills both the Bluetooth and the system device name fields.
            info.hw_bluetoothDeviceName = HardwareName;
            info.hw_systemDeviceName = HardwareName;
            info.hw_supportsVibration = SupportsVibration;
            info.hw_localVibrationMotorCount = LocalVibrationMotorCount;
        }

        private void FillHardwareInfo(Rewired.BridgedController controller)
        {
            FillHardwareInfo(controller as Rewired.BridgedControllerHWInfo);
            controller.sourceJoystick = this;
            // The bridged controller also carries the map, the mapped counts, the controller type
            // GUID and the extension, on top of the hardware info filled above.
            controller.gameHardwareMap = _hardwareMap.ToGameHardwareControllerMap();
            controller.instanceName = InstanceName;
            controller.productName = ProductName;
            controller.axisCount = AxisCount;
            controller.buttonCount = ButtonCount;
            controller.unknownControllerHats = CreateUnknownControllerHats();
            controller.controllerTypeGuid = ControllerTypeGuid;
            controller.controllerExtension = this.extension;
        }

        private Rewired.UnknownControllerHat[] CreateUnknownControllerHats()
        {
            // Only controllers without a map GUID get hat definitions. Known controllers get null.
            if (_isUnknownController == false) return null;
            Rewired.UnknownControllerHat[] hats = new Rewired.UnknownControllerHat[2];
            for (int i = 0; i < 2; i++) {
                // Builds two hats of eight consecutive button indices each: hat 0 uses 128 to 135
                // and hat 1 uses 136 to 143.
                int start = 128 + i * 8;
                int[] buttons = new int[8];
                buttons[0] = start;
                buttons[1] = start + 1;
                buttons[2] = start + 2;
                buttons[3] = start + 3;
                buttons[4] = start + 4;
                buttons[5] = start + 5;
                buttons[6] = start + 6;
                buttons[7] = start + 7;
                var hatButtons = new UnknownControllerHat.HatButtons(buttons);
                hats[i] = new UnknownControllerHat(hatButtons);
            }
            return hats;
        }

        public static int CompareByInputManagerId(JoystickInputManager.JoystickController rr, JoystickInputManager.JoystickController ll)
        {
            // Ascending by inputManagerId. List.Sort is not stable, so the order of equal keys is
            // not defined.
            if (rr.inputManagerId < ll.inputManagerId) return -1;
            if (rr.inputManagerId > ll.inputManagerId) return 1;

            return 0;
        }

        public static int CompareBySortKey(JoystickInputManager.JoystickController rr, JoystickInputManager.JoystickController ll)
        {
            // Ascending by SortKey. AssignIds uses it to give lower source IDs the first chance at
            // matching.
            if (rr.SortKey < ll.SortKey) return -1;
            if (rr.SortKey > ll.SortKey) return 1;

            return 0;
        }
    }

    private class JoystickRegistry
    {
        /// <summary>
        /// One record per remembered joystick. Records are never removed on disconnect, so a
        /// returning device can get its IDs back in AssignRegisteredIds.
        /// </summary>
        private List<JoystickRecord> _records;

        public JoystickRegistry()
        {
            _records = new List<JoystickRecord>();
        }

        public void Register(JoystickInputManager.JoystickController joystick)
        {
            if (joystick == null) return;

            int count = _records.Count;
            for (int i = 0; i < count; i++)
            {
                // The record to update is found with instance-GUID matching, which also accepts an
                // equal rewired ID. A wrapper that matches none gets a new record.
                if (!_records[i].Matches(joystick, GuidMatchMode.ByInstanceGuid)) continue;

                _records[i].RewiredId = joystick.rewiredId;
                _records[i].InstanceGuid = joystick.DeviceInstanceGuid;
                _records[i].StableGuid = joystick.StableGuid;
                _records[i].InputManagerId = joystick.inputManagerId;
                _records[i].HardwareAxisCount = joystick.HardwareAxisCount;
                _records[i].HardwareButtonCount = joystick.HardwareButtonCount;
                _records[i].HardwareHatCount = joystick.HardwareHatCount;
                // After an update, every other record that shares this rewired ID or this instance
                // GUID is removed. For example, with A(3, G1) and B(5, G2), registering (5, G1)
                // updates A to (5, G1) and removes B.
                RemoveDuplicates(joystick.rewiredId, joystick.DeviceInstanceGuid, i);
                return;
            }

            JoystickRecord record = new JoystickRecord();
            record.RewiredId = joystick.rewiredId;
            record.InstanceGuid = joystick.DeviceInstanceGuid;
            record.StableGuid = joystick.StableGuid;
            record.InputManagerId = joystick.inputManagerId;
            record.HardwareAxisCount = joystick.HardwareAxisCount;
            record.HardwareButtonCount = joystick.HardwareButtonCount;
            record.HardwareHatCount = joystick.HardwareHatCount;
            _records.Add(record);

            // A newly added record sits at the last index and is kept while older records with the
            // same rewired ID or instance GUID are removed.
            RemoveDuplicates(joystick.rewiredId, joystick.DeviceInstanceGuid, _records.Count - 1);
        }

        public bool ContainsMatch(JoystickInputManager.JoystickController joystick, GuidMatchMode matchMode)
        {
            int count = _records.Count;
            for (int i = 0; i < count; i++)
            {
                if (_records[i].Matches(joystick, matchMode)) return true;
            }
            return false;
        }

        public JoystickRecord FindRecord(JoystickInputManager.JoystickController joystick, GuidMatchMode matchMode)
        {
            int count = _records.Count;
            for (int i = 0; i < count; i++)
            {
                if (_records[i].Matches(joystick, matchMode)) return _records[i];
            }
            return null;
        }

        private void RemoveDuplicates(int id, Guid instanceId, int keepIndex)
        {
            // The loop walks backwards so that RemoveAt only shifts entries it has already
            // visited. keepIndex stays valid until the loop has passed it.
            for (int i = _records.Count - 1; i >= 0; i--)
            {
                if (i == keepIndex) continue;
                if (_records[i].RewiredId != id && _records[i].InstanceGuid != instanceId) continue;
                _records.RemoveAt(i);
            }
        }

        public enum GuidMatchMode
        {
            ByInstanceGuid = 0,
            ByStableGuid = 1
        }

        public class JoystickRecord
        {
            public int RewiredId;
            public Guid InstanceGuid;
            public Guid StableGuid;
            public int InputManagerId;
            public int HardwareAxisCount;
            public int HardwareButtonCount;
            public int HardwareHatCount;

            public bool Matches(JoystickInputManager.JoystickController joystick, GuidMatchMode matchMode)
            {
                // An equal rewired ID matches at once, before the hardware counts are checked.
                // Otherwise all three hardware counts must match, and then the instance GUID or
                // the StableGuid is compared, depending on the mode.
                if (joystick.rewiredId == RewiredId) return true;
                if (HardwareAxisCount != joystick.HardwareAxisCount) return false;
                if (HardwareButtonCount != joystick.HardwareButtonCount) return false;
                if (HardwareHatCount != joystick.HardwareHatCount) return false;
                if (matchMode == GuidMatchMode.ByInstanceGuid) {
                    return InstanceGuid == joystick.DeviceInstanceGuid;
                } else if (matchMode == GuidMatchMode.ByStableGuid) {
                    return StableGuid == joystick.StableGuid;
                }
                return false;
            }
        }
    }
}
