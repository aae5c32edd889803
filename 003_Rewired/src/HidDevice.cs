/*
 * Wraps one macOS IOKit HID device service. The constructor retains the service, creates an
 * IOHIDDevice reference, reads the property dictionary and the element tree, and derives product
 * and instance GUIDs, rewriting identity properties first when the device matches the virtual pad
 * pattern. A caller picks a Mode and calls StartListening. That opens the device and either
 * schedules a value queue (Input), whose callback raises InputReportReceived, or starts a raw
 * report listener (Output), whose reports go to the driver and then raise ReportParsed. All paths
 * share the opened and listening flags, and StopListening and Dispose undo them before the native
 * references are released.
 */
using System;
using System.Collections.Generic;
using Rewired.HID;
using Rewired.HID.Drivers;
using Rewired.Utils;

/// <summary>
/// Mac OSX HID Device implementation.
/// </summary>
internal sealed class HidDevice : IDisposable, IHidDevice {

    /// <summary>
    /// Depth passed to HidValueQueue.Create when the Input-mode queue is built in StartValueQueue.
    /// </summary>
    private const uint QueueDepth = 10u;
    /// <summary>
    /// Used by MaxInputReportSize when the "MaxInputReportSize" property is zero or negative.
    /// </summary>
    private const int DefaultMaxInputReportSize = 512;
    private const int DefaultMaxOutputReportSize = 512;

    private uint deviceService;
    /// <summary>
    /// Set only after IOObjectRetain returns, so Dispose releases the service only when this object
    /// actually retained it.
    /// </summary>
    private bool serviceRetained;
    /// <summary>
    /// Created in the constructor and released in Dispose; every native call in this class goes
    /// through it.
    /// </summary>
    private nint deviceRef;

    /// <summary>
    /// Filled by HidDeviceInfo.AddDeviceInfo. Most identity properties read straight from it, so
    /// the virtual pad rewrite in the constructor changes what VendorId, ProductId, ProductName and
    /// ManufacturerName return.
    /// </summary>
    private Dictionary<string, object> deviceProperties;

    private HidUsage usageInfo;

    private List<HidElement> elements;
    /// <summary>
    /// Maps element cookies to elements, including nested children, so GetElement can find any
    /// element in the tree.
    /// </summary>
    private Dictionary<uint, HidElement> elementDictionary;

    /// <summary>
    /// Read only by StartListening, where it selects the flags used to open the device.
    /// </summary>
    private bool listeningEnabled;
    private HidValueQueue valueQueue;
    /// <summary>
    /// Only stored and returned here; callers update it through the property.
    /// </summary>
    private int pendingReportCount;
    private readonly int logicalDeviceNumber;
    /// <summary>
    /// When set through SetQueueElements, this list is used by UpdateQueueElements in place of
    /// every element.
    /// </summary>
    private List<HidElement> queueElements;

    private DeviceMode mode;
    /// <summary>
    /// True while IOHIDDeviceOpen has succeeded and CloseDeviceRef has not run; listening is
    /// tracked separately.
    /// </summary>
    private bool opened;
    private bool listening;
    private DeviceConnectionType connectionType;

    private readonly Guid productGuid;
    private readonly Guid instanceGuid;

    private HIDDeviceDriver driver;
    private Rewired.Controller.Extension controllerExtension;
    private HidInputListener inputListener;
    private HidOutputReportHandler outputReportHandler;

    private SteamControllerType steamControllerType;
    /// <summary>
    /// Stays -1 unless the product name suffix parses as an integer in the constructor.
    /// </summary>
    private int steamControllerIndex = -1;

    private bool disposed;

    /// <summary>
    /// InputReportReceived is raised from the value queue callback in Input mode. ReportParsed is
    /// raised after each raw report in Output mode, once the driver has parsed it.
    /// </summary>
    public event Action<HidValueQueue> InputReportReceived;
    public event Action ReportParsed;

    /// <summary>
    /// Private; callers go through Create, which turns any exception from here into a null result.
    /// </summary>
    private HidDevice(uint deviceService, int logicalDeviceNumber) {

        this.deviceService = deviceService;
        this.logicalDeviceNumber = logicalDeviceNumber;

        try {

            // Get the service from the device
            IOKitNative.IOObjectRetain(deviceService);
            // Setting the flag before anything else can fail lets Dispose, in the catch below,
            // release the retain.
            this.serviceRetained = true;

            // Create device ref from service
            deviceRef = IOHidNative.IOHIDDeviceCreate(CoreFoundation.NullPointer, deviceService);
            // The empty exception only routes control into the catch, which logs, disposes and
            // rethrows.
            if(deviceRef == IntPtr.Zero) throw new Exception();

            // Populate deviceProperties dictionary from device
            if(!PopulateDevicePropertiesDictionary()) throw new Exception();

            // Runs before the virtual pad rewrite; the rewrite does not touch "Transport", so the
            // result is unaffected.
            DetermineConnectionType();

        } catch {
            Rewired.Logger.LogWarning("Error creating HID device!");
            // Release all resources
            Dispose();
            // Rethrowing lets Create see the failure and return null; by this point Dispose has
            // marked the object disposed.
            throw;
        }

        this.listeningEnabled = false;
        this.valueQueue = null;
        this.pendingReportCount = 0;

        // Steam presents its controllers as virtual Xbox 360 pads named after their index
        SteamControllerType steamType;
        int index;
        // Only devices with LocationId 0 and this exact vendor, product and manufacturer are
        // examined. Any other device keeps steamControllerType at its default and
        // steamControllerIndex at -1.
        if(this.LocationId == 0L && this.VendorId == 1118 && this.ProductId == 654 && string.Equals(this.ManufacturerName, "Microsoft", StringComparison.OrdinalIgnoreCase)) {
            steamType = SteamControllerType.None;
            // "StreamingGamePad-2" does not start with "GamePad-", so it falls through to the
            // second test.
            if(this.ProductName.StartsWith("GamePad-", StringComparison.OrdinalIgnoreCase)) {
                steamType = SteamControllerType.GamePad;
            } else if(this.ProductName.StartsWith("StreamingGamePad-", StringComparison.OrdinalIgnoreCase)) {
                steamType = SteamControllerType.StreamingGamePad;
            }
            // Worked example: for "GamePad-3" the prefix length is 8 and Substring gives "3". For
            // "StreamingGamePad-2" the prefix is 17 characters and the remainder is "2".
            int prefixLength = steamType == SteamControllerType.StreamingGamePad ? "StreamingGamePad-".Length : "GamePad-".Length;
            // If the remainder is not an integer, such as "GamePad-x", nothing is assigned and the
            // device stays a plain device.
            if(steamType != SteamControllerType.None && int.TryParse(this.ProductName.Substring(prefixLength), out index)) {
                this.steamControllerIndex = index;
                this.steamControllerType = steamType;
                // Each key is removed before Add because Dictionary.Add throws on a key that
                // already exists.
                if(deviceProperties.ContainsKey("Product")) deviceProperties.Remove("Product");
                deviceProperties.Add("Product", "Steam Controller " + index);
                if(deviceProperties.ContainsKey("VendorID")) deviceProperties.Remove("VendorID");
                deviceProperties.Add("VendorID", 10462L);
                if(deviceProperties.ContainsKey("ProductID")) deviceProperties.Remove("ProductID");
                deviceProperties.Add("ProductID", 4604L);
                if(deviceProperties.ContainsKey("Manufacturer")) deviceProperties.Remove("Manufacturer");
                deviceProperties.Add("Manufacturer", "Valve Corporation");
            }
        }

        // Computed after the rewrite above, so a matched pad gets the GUID of the replacement
        // vendor and product IDs rather than the ones the device reported.
        this.productGuid = MiscTools.CreateHIDProductGuid(this.VendorId, this.ProductId);

        // Null strings become empty so the concatenation below adds no "null" text and does not
        // depend on which fields are missing.
        string manufacturer = this.ManufacturerName ?? string.Empty;
        string productName = this.ProductName ?? string.Empty;
        string serialNumber = this.SerialNumber ?? string.Empty;
        string transport = this.Transport ?? string.Empty;
        // The left operand is already a string, so VendorId, ProductId and the other numbers are
        // appended as decimal text, not added. Including logicalDeviceNumber and LocationId
        // separates identical units at different locations.
        this.instanceGuid = MiscTools.CreateGuidHashSHA1(
            manufacturer +
            productName +
            this.VendorId +
            this.ProductId +
            serialNumber +
            this.VersionNumber.ToString() +
            transport +
            logicalDeviceNumber.ToString() +
            this.LocationId.ToString()
        );
    }

    public DeviceMode Mode {
        get {
            return this.mode;
        }
        set {
            // Assigning the current value returns quietly, with no warning even while open.
            if(this.mode == value) return;
            // Refusing changes while opened or listening keeps StopListening's switch on the same
            // mode that StartListening used.
            if(this.listening || this.opened) {
                Rewired.Logger.LogWarning("Mode cannot be changed while device is open!");
                return;
            }
            this.mode = value;
        }
    }

    public int InterfaceCount {
        get {
            return 1;
        }
    }

    public int LogicalDeviceNumber {
        get {
            return this.logicalDeviceNumber;
        }
    }

    public Dictionary<string, object> Properties {
        get {
            return this.deviceProperties;
        }
    }

    public int MaxInputReportSize {
        get {
            // Example: a stored 64 returns 64, and a stored 0 or negative value returns 512. The
            // long is cast to int.
            int size = (int) CollectionTools.GetDictionaryValueSafe<long>(this.deviceProperties, "MaxInputReportSize");
            if(size <= 0) size = DefaultMaxInputReportSize;
            return size;
        }
    }

    public int MaxOutputReportSize {
        get {
            int size = (int) CollectionTools.GetDictionaryValueSafe<long>(this.deviceProperties, "MaxOutputReportSize");
            if(size <= 0) size = DefaultMaxOutputReportSize;
            return size;
        }
    }

    public List<HidElement> Elements {
        get {
            return elements;
        }
    }

    public HidElement GetElement(uint cookie) {
        // Looks up the flattened cookie map, so nested child elements are found as well as
        // top-level ones.
        return CollectionTools.GetDictionaryValueSafe<uint, HidElement>(elementDictionary, cookie);
    }

    public HidUsage UsageInfo {
        get {
            return this.usageInfo;
        }
    }

    public HidValueQueue InputReader {
        get {
            // Non-null only between StartValueQueue and StopValueQueue in Input mode with
            // HidManager.AsyncUpdates on.
            return this.valueQueue;
        }
    }

    public bool HasElements {
        get {
            // After Dispose this reports false whatever the element list still holds.
            if(this.disposed) return false;
            return this.elements != null && this.elements.Count != 0;
        }
    }

    public nint DeviceRef {
        get {
            return deviceRef;
        }
    }

    public bool ListeningEnabled {
        get {
            return this.listeningEnabled;
        }
        set {
            this.listeningEnabled = value;
        }
    }

    public bool IsListening {
        get {
            return this.listening;
        }
    }

    public int PendingReportCount {
        get {
            return this.pendingReportCount;
        }
        set {
            this.pendingReportCount = value;
        }
    }

    public SteamControllerType SteamControllerTypeValue {
        get {
            return this.steamControllerType;
        }
    }

    public int SteamControllerIndex {
        get {
            return this.steamControllerIndex;
        }
    }

    /// <summary>
    /// Reads the current integer value of an element directly from the device.
    /// </summary>
    public int GetElementValue(HidElement element) {
        // Returns 0 for a null element and for any exception, so a 0 result cannot tell a real
        // zero from a failed read.
        if(element == null) return 0;
        try {
            nint value;
            IOHidNative.IOHIDDeviceGetValue(deviceRef, element.ElementRef, out value);
            return (int) IOHidNative.IOHIDValueGetIntegerValue(value);
        } catch {
            return 0;
        }
    }

    public void SetQueueElements(List<HidElement> elements) {
        this.queueElements = elements;
    }

    /// <summary>
    /// Adds the elements to the value queue.
    /// </summary>
    public void UpdateQueueElements() {
        // Does nothing unless async updates are on and a queue exists. Calling SetQueueElements
        // while listening takes effect only when this runs again.
        if(!HidManager.AsyncUpdates) return;
        if(this.valueQueue == null) return;
        if(this.queueElements != null) {
            this.valueQueue.AddElements(this.queueElements);
        } else {
            // With no list chosen through SetQueueElements, every element is added, passing true
            // as the second argument.
            this.valueQueue.AddElements(this.Elements, true);
        }
    }

    public void SetDriver(HidOutputReportHandler outputReportHandler, HIDDeviceDriver driver) {
        this.outputReportHandler = outputReportHandler;
        this.driver = driver;
        // driver must be non-null, since its extension is created here and stored alongside it.
        this.controllerExtension = driver.CreateControllerExtension();
    }

    /// <summary>
    /// Sends an output report to the device, opening it temporarily if necessary.
    /// </summary>
    /// <returns>Returns false if data could not be written.</returns>
    public bool WriteReport(OutputReport report) {
        // Writing is refused outside Output mode, matching the mode check repeated in TryWrite.
        if(this.mode != DeviceMode.Output) {
            Rewired.Logger.LogWarning("Cannot write output report in the current device mode.");
            return false;
        }

        bool closeAfterWrite = false;
        if(!this.opened) {
            // TryOpenDevice opens with flags 0. closeAfterWrite is set only when this call did the
            // opening, so a device already open for listening stays open after the write.
            if(TryOpenDevice()) closeAfterWrite = true;
            // Covers a failed open: the device is still closed, so nothing is written.
            if(!this.opened) return false;
        }

        bool result = TryWrite(ref report);
        if(closeAfterWrite) CloseDeviceRef();
        return result;
    }

    public override string ToString() {
        string result = "";
        // The usage page and usage are shown both in decimal and in lowercase hex, one line each,
        // followed by the native handles.
        result += "Device Primary Usage Page = " + this.UsageInfo.UsagePage + " (0x" + this.UsageInfo.UsagePage.ToString("x") + ")\n";
        result += "Device Primary Usage = " + this.UsageInfo.UsageId + " (0x" + this.UsageInfo.UsageId.ToString("x") + ")\n";
        result += "Device Ref = " + this.deviceRef + "\n";
        result += "Device Service = " + this.deviceService + "\n";
        result += "Logical Device Number = " + this.logicalDeviceNumber + "\n";
        return result;
    }

    public uint DeviceService {
        get {
            return deviceService;
        }
    }

    /// <summary>
    /// Gets the connection type of the device.
    /// </summary>
    public DeviceConnectionType ConnectionType {
        get {
            return this.connectionType;
        }
    }

    public string ProductName {
        get {
            string name = CollectionTools.GetDictionaryValueSafe<string>(this.deviceProperties, "Product");
            // InterfaceCount is always 1, so this suffix is never added here. With more
            // interfaces, logical device 0 would be named "... #1".
            if(this.InterfaceCount > 1) {
                name = name + " #" + (this.logicalDeviceNumber + 1);
            }
            return StringTools.SanitizeDeviceString(name);
        }
    }

    public string ManufacturerName {
        get {
            return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(this.deviceProperties, "Manufacturer"));
        }
    }

    public int VendorId {
        get {
            return (int) CollectionTools.GetDictionaryValueSafe<long>(this.deviceProperties, "VendorID");
        }
    }

    public int ProductId {
        get {
            return (int) CollectionTools.GetDictionaryValueSafe<long>(this.deviceProperties, "ProductID");
        }
    }

    public Guid ProductGuid {
        get {
            return this.productGuid;
        }
    }

    public Guid InstanceGuid {
        get {
            return this.instanceGuid;
        }
    }

    public HIDDeviceDriver Driver {
        // SetDriver also assigns this field and creates the controller extension; this setter
        // assigns only the driver.
        get {
            return this.driver;
        }
        set {
            this.driver = value;
        }
    }

    public Rewired.Controller.Extension ControllerExtension {
        get {
            return this.controllerExtension;
        }
        set {
            this.controllerExtension = value;
        }
    }

    public long LocationId {
        get {
            return CollectionTools.GetDictionaryValueSafe<long>(this.deviceProperties, "LocationID");
        }
    }

    public string SerialNumber {
        get {
            return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(this.deviceProperties, "SerialNumber"));
        }
    }

    public string Transport {
        get {
            return StringTools.SanitizeDeviceString(CollectionTools.GetDictionaryValueSafe<string>(this.deviceProperties, "Transport"));
        }
    }

    public long VersionNumber {
        get {
            return CollectionTools.GetDictionaryValueSafe<long>(this.deviceProperties, "VersionNumber");
        }
    }

    public ushort PrimaryUsagePage {
        get {
            return (ushort) CollectionTools.GetDictionaryValueSafe<long>(this.deviceProperties, "PrimaryUsagePage");
        }
    }

    public ushort PrimaryUsage {
        get {
            return (ushort) CollectionTools.GetDictionaryValueSafe<long>(this.deviceProperties, "PrimaryUsage");
        }
    }

    public void Update() {
        // Uses the loop reported by ReInput.currentUpdateLoop when the caller does not pass one.
        Update(Rewired.ReInput.currentUpdateLoop);
    }

    public void Update(Rewired.UpdateLoopType updateLoop) {
        // The driver is updated before the input listener on each call; either may be null and is
        // then skipped.
        if(this.driver != null) {
            this.driver.Update(updateLoop);
        }
        if(this.inputListener != null) {
            this.inputListener.Update();
        }
    }

    public void UpdateFinished() {
    }

    /// <summary>
    /// Opens the device and starts receiving input in the current mode.
    /// </summary>
    public void StartListening() {
        // Starting twice is a no-op while listening is true.
        if(this.listening) return;

        uint openFlags;
        // listeningEnabled only changes the flags passed to IOHIDDeviceOpen; the mode decides what
        // starts below.
        if(this.listeningEnabled) {
            openFlags = 1u;
        } else {
            openFlags = 0u;
        }

        // TryOpenDeviceRef returns true at once when the device is already open, so flags from an
        // earlier open, for example a write in progress, stay in effect.
        if(!TryOpenDeviceRef(openFlags)) {
            Rewired.Logger.LogError("Error opening HID device! This device will not function.");
            return;
        }

        switch(this.mode) {
            case DeviceMode.Input:
                StartValueQueue();
                break;
            case DeviceMode.Output:
                StartInputListener();
                break;
        }
        // Set after the mode switch whatever the switch produced, so a later StopListening runs
        // the matching stop path and closes the device.
        this.listening = true;
    }

    /// <summary>
    /// Stops receiving input and closes the device.
    /// </summary>
    public void StopListening() {
        // The mode-specific source is stopped before CloseDeviceRef, so the queue or listener is
        // torn down while the device is still open.
        if(!this.listening) return;

        switch(this.mode) {
            case DeviceMode.Input:
                StopValueQueue();
                break;
            case DeviceMode.Output:
                StopInputListener();
                break;
        }
        CloseDeviceRef();
        this.listening = false;
    }

    /// <summary>
    /// Populates a dictionary with the device IO properties and enumerates all of the elements on the device.
    /// </summary>
    private bool PopulateDevicePropertiesDictionary() {
        bool result = false;
        try {
            deviceProperties = new Dictionary<string, object>();
            // AddDeviceInfo fills the property keys that the getters and the usage lookup below
            // read.
            HidDeviceInfo.AddDeviceInfo(deviceRef, deviceProperties);

            // Populate elements array

            nint[] array = null;
            // A null matching dictionary and option 0 request every element of the device.
            nint referenceArray = IOHidNative.IOHIDDeviceCopyMatchingElements(deviceRef, IntPtr.Zero, 0u);

            if(referenceArray == IntPtr.Zero) {
                throw new Exception("Error creating all device elements array!");
            }
            // The result is checked to be a CFArray before the array accessors are used on it.
            if((int) CoreFoundation.CFGetTypeID(referenceArray) != (int) CoreFoundation.CFArrayGetTypeID()) {
                throw new Exception("Error creating all device elements array!");
            }

            CFIndex count = CoreFoundation.CFArrayGetCount(referenceArray);

            array = new nint[(int) count];

            for(int i = 0; i < (int) count; i++) {
                array[i] = CoreFoundation.CFArrayGetValueAtIndex(referenceArray, (CFIndex) i);
            }

            // The CF array is released once its entries have been copied into the managed array
            // passed on below.
            CoreFoundation.CFRelease(referenceArray);

            // gather elements from device
            List<object> deviceElements = HidDeviceInfo.BuildElementList(array, true);
            if(deviceElements == null) throw new Exception("No elements found in device.");
            elements = HidElement.CreateElements(deviceElements);

            // Indexer lookups throw when a key is missing or does not hold a long. The catch then
            // logs and returns false, which makes the constructor fail.
            ushort usagePage = (ushort) (long) deviceProperties["PrimaryUsagePage"];
            ushort usage = (ushort) (long) deviceProperties["PrimaryUsage"];
            usageInfo = new HidUsage(usagePage, usage);

            elementDictionary = new Dictionary<uint, HidElement>();
            PopulateCookieDictionaryMemberElements(elements);
            result = true;

        } catch(Exception ex) {
            // Every failure in this method, including the explicit throws above, ends here, logs
            // the entitlement hint with the exception text, and returns false.
            string error = "An exception was thrown while trying to communicate with HID devices.\n";
            error += "If this is a Mac App Store application, you must request the correct entitlements to allow the application to communicate with HID devices. See Troubleshooting in the documentation for more information.\n\n";
            error += ex;
            Rewired.Logger.LogError(error);
        }
        return result;
    }

    /// <summary>
    /// Populates the cookie dictionary member elements dictionary from the specified root list.
    /// </summary>
    private void PopulateCookieDictionaryMemberElements(List<HidElement> list) {
        for(int i = 0; i < list.Count; i++) {
            var e = list[i];
            // Assignment through the indexer lets a later element with the same cookie replace an
            // earlier one. Children are visited after their parent, so a duplicated cookie in a
            // child wins.
            elementDictionary[e.Cookie] = e;
            var children = e.Children;
            if(children != null) {
                // Recursion descends depth-first through every level of Children.
                PopulateCookieDictionaryMemberElements(children);
            }
        }
    }

    private void StartValueQueue() {
        // StartListening calls this before it sets listening, so the guard only stops a direct
        // call made while already listening.
        if(this.listening) return;
        if(!HidManager.AsyncUpdates) return;

        this.valueQueue = CreateValueQueue(QueueDepth);
        // When the queue cannot be created, the device opened by StartListening is closed again.
        if(this.valueQueue == null) {
            CloseDeviceRef();
            return;
        }
        // The callback and the elements are set on the queue before ScheduleOnCurrentRunLoop is
        // called.
        this.valueQueue.SetValueCallback(this.OnValueQueueUpdated);
        UpdateQueueElements();
        this.valueQueue.ScheduleOnCurrentRunLoop();
    }

    private void StopValueQueue() {
        if(!this.listening) return;
        if(HidManager.AsyncUpdates && this.valueQueue != null) {
            // The queue is disposed and cleared, so InputReader returns null afterwards.
            this.valueQueue.Dispose();
            this.valueQueue = null;
        }
    }

    private void StartInputListener() {
        if(this.listening) return; // already open
        if(this.inputListener == null) {
            try {
                // The listener is created only once, sized by MaxInputReportSize, and reused until
                // StopInputListener clears it. Creation or start failures return quietly.
                this.inputListener = new HidInputListener(this.deviceRef, this.MaxInputReportSize);
            } catch {
                return;
            }
        }
        try {
            this.inputListener.StartListening();
        } catch {
            return;
        }
        // The handler is attached only after StartListening succeeds, so a failed start leaves no
        // subscription behind.
        this.inputListener.InputReportReceived += this.OnInputReportReceived;
        this.listening = true;
    }

    /// <summary>
    /// Tells the listener to stop reading asynchronous input reports.
    /// </summary>
    private void StopInputListener() {
        if(!this.listening) return;
        if(this.inputListener == null) {
            return;
        }
        // Close and Dispose are each wrapped so a failure in one still lets unsubscribing and
        // clearing the field go ahead.
        try {
            this.inputListener.Close();
        } catch {
            // engine is shutting down and disposed all resources already
        }
        this.inputListener.InputReportReceived -= this.OnInputReportReceived;
        try {
            this.inputListener.Dispose();
        } catch {
        }
        // Clearing the field makes the next StartInputListener build a new listener.
        this.inputListener = null;
        this.listening = false;
    }

    private bool TryWrite(ref OutputReport report) {
        // The report, mode and open state are all checked, so WriteReport's own checks are
        // repeated here.
        if(!report.IsValid) return false;
        if(this.mode != DeviceMode.Output) return false;
        if(!this.opened) return false;
        try {
            int result;
            result = IOHidNative.IOHIDDeviceSetReport(deviceRef, DeviceKeys.IOHIDReportType.Output, report.reportId, report.buffer, report.reportLength);
            // A native status of 0 means success; any other status, or an exception, gives false.
            return result == 0;
        } catch {
            return false;
        }
    }

    private void DetermineConnectionType() {
        string transport = this.Transport;
        // Comparisons ignore case; "BluetoothLowEnergy" is grouped with "Bluetooth", and any other
        // transport text gives Unknown.
        if(transport.Equals("USB", StringComparison.OrdinalIgnoreCase)) {
            this.connectionType = DeviceConnectionType.USB;
        } else if(transport.Equals("Bluetooth", StringComparison.OrdinalIgnoreCase) || transport.Equals("BluetoothLowEnergy", StringComparison.OrdinalIgnoreCase)) {
            this.connectionType = DeviceConnectionType.Bluetooth;
        } else {
            this.connectionType = DeviceConnectionType.Unknown;
        }
    }

    private bool TryOpenDevice() {
        // Opens with flags 0 whatever listeningEnabled holds; WriteReport uses it for a temporary
        // open.
        return TryOpenDeviceRef(0u);
    }

    /// <summary>
    /// Opens the physical HID device, taking control from the OS.
    /// </summary>
    private bool TryOpenDeviceRef(uint openFlags) {

        // This guard makes repeated opens succeed without a second IOHIDDeviceOpen call.
        if(this.opened) return true; // already open

        try {
            var status = IOHidNative.IOHIDDeviceOpen(deviceRef, openFlags);

            // A non-zero status from IOHIDDeviceOpen leaves opened false, so callers such as
            // WriteReport see the device as closed.
            if(status != 0) return false;

            this.opened = true;
            return true;
        } catch {
            return false;
        }
    }

    /// <summary>
    /// Closes the physical HID device and releases OS control.
    /// </summary>
    private void CloseDeviceRef() {

        if(!this.opened) return;

        try {
            // IOHIDDeviceClose is only called when deviceRef still reports the IOHIDDevice CF type
            // id.
            if((int) IOHidNative.IOHIDDeviceGetTypeID() == (int) CoreFoundation.CFGetTypeID(deviceRef)) {
                IOHidNative.IOHIDDeviceClose(deviceRef, 0u);
            }
        } catch {
            // engine is shutting down and disposed all resources already
        }

        // opened is cleared even when the close call threw, so a later open attempt is not
        // skipped.
        this.opened = false;
    }

    private HidValueQueue CreateValueQueue(uint depth) {
        return HidValueQueue.Create(this.deviceRef, depth);
    }

    private void OnValueQueueUpdated(HidValueQueue queue) {
        // With no subscribers the queue notification is dropped.
        if(InputReportReceived != null) {
            InputReportReceived(queue);
        }
    }

    private void OnInputReportReceived(uint reportId, nint buffer, int length, float timestamp) {
        // reportId is not passed on; the driver receives only the buffer, its length and the
        // timestamp. ReportParsed is raised even when no driver is set.
        if(this.driver != null) {
            this.driver.ParseInputReport(buffer, length, timestamp);
        }
        if(ReportParsed != null) {
            ReportParsed();
        }
    }

    ~HidDevice() {
        // The finalizer path only marks the object disposed; native references are released only
        // through Dispose().
        this.Dispose(false);
    }

    public void Dispose() {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing) {
        // Repeated calls are no-ops once disposed is set.
        if(this.disposed) return;

        if(disposing) {
            // The driver and output handler are disposed before listening stops and before the
            // device reference they were set up with is released.
            if(this.driver != null) {
                this.driver.Dispose();
            }
            if(this.outputReportHandler != null) {
                this.outputReportHandler.Dispose();
            }

            StopListening();

            // The device reference and the service are released last and zeroed, so a second
            // release cannot happen through these fields.
            if(deviceRef != IntPtr.Zero) {
                CoreFoundation.CFRelease(deviceRef);
                deviceRef = IntPtr.Zero;
            }

            if(deviceService != 0u && this.serviceRetained) {
                IOKitNative.IOObjectRelease(deviceService);
                deviceService = 0u;
            }

            deviceProperties = null;
        }

        this.disposed = true;
    }

    public static HidDevice Create(uint deviceService, int logicalDeviceNumber) {
        try {
            // Returns null instead of throwing when construction fails; the failed instance has
            // already disposed itself.
            return new HidDevice(deviceService, logicalDeviceNumber);
        } catch {
            return null;
        }
    }

    /// <summary>
    /// Sorts devices by location, then Steam controllers by their index.
    /// </summary>
    public static int CompareById(HidDevice a, HidDevice b) {
        // Lower LocationId sorts first. Every device given a SteamControllerType has LocationId 0,
        // so those pads sort before any device at a positive location.
        if(a.LocationId > b.LocationId) return 1;
        if(a.LocationId < b.LocationId) return -1;
        // At equal locations, devices sort by virtual pad type (plain devices first); two plain devices compare equal.
        if(a.SteamControllerTypeValue != b.SteamControllerTypeValue) return a.SteamControllerTypeValue.CompareTo(b.SteamControllerTypeValue);
        if(a.SteamControllerTypeValue == SteamControllerType.None) return 0;
        // Among pads of the same type at the same location, a parsed index (0 or more) comes
        // before an unparsed -1. Otherwise the order is ascending by index, e.g. index 0 against
        // index 2 gives -1.
        if(a.SteamControllerIndex >= 0 && b.SteamControllerIndex < 0) return -1;
        if(b.SteamControllerIndex >= 0 && a.SteamControllerIndex < 0) return 1;
        return a.SteamControllerIndex.CompareTo(b.SteamControllerIndex);
    }

    /// <summary>
    /// Input reads values through a value queue; Output reads raw reports through the listener and
    /// is the only mode that allows WriteReport.
    /// </summary>
    public enum DeviceMode : int {
        Input = 0,
        Output = 1
    }
}
