/// <summary>
/// Holds a fixed pair of HID usage page and usage ID and compares it by value through Matches. Its
/// display text takes the name from UsageTable.Instance and shows both numbers in uppercase hex, so
/// page 1 with ID 48 prints as "0x1 : 0x30".
/// </summary>
internal sealed class HidUsage {

    private ushort _usagePage;
    private ushort _usage;

    public static HidUsage Create(ushort usagePage, ushort usageId) {
        return new HidUsage(usagePage, usageId);
    }

    public HidUsage(ushort usagePage, ushort usageId) {
        _usagePage = usagePage;
        _usage = usageId;
    }

    public ushort UsagePage { get { return _usagePage; } }

    public ushort UsageId { get { return _usage; } }

    public string UsageName { get { return UsageTable.Instance.GetUsageName(_usagePage, _usage); } }
    public string FullDescription { get { return string.Format("{0} (0x{1:X} : 0x{2:X})", UsageName, _usagePage, _usage); } }
    public string Label { get { return string.Format("HID Usage: {0}", UsageName); } }

    public bool Matches(ushort usagePage, ushort usage) { return _usagePage == usagePage && _usage == usage; }
}
