/*
 * Sorts a HID device's elements into one X axis, one Y axis, a list of other axes and a list of
 * hat-switch POVs, then exposes them by slot, by index and as one combined list. Elements enter
 * only through TryAddElement, which picks each slot from the usage page, the usage ID and whether
 * the element's range is overridden. The counts, accessors and Describe all read the same four
 * fields, so Clear belongs last: after it, any member that touches the lists throws
 * NullReferenceException.
 */
using System.Collections.Generic;

internal sealed class HidDeviceElementSet {

    private const ushort UsagePageGenericDesktop = 1;
    private const ushort UsageX = 48;
    private const ushort UsageY = 49;

    #region Instance

    private HidElement _xAxis;
    private HidElement _yAxis;
    private List<HidElement> _other;
    private List<HidElement> _povs;

    public HidDeviceElementSet() {
        _xAxis = null;
        _yAxis = null;
        _other = new List<HidElement>();
        _povs = new List<HidElement>();
    }

    ~HidDeviceElementSet() {
        Clear();
    }

    public void Clear() {
        _xAxis = null;
        _yAxis = null;
        _other = null;
        _povs = null;
    }

    /// <summary>
    /// Returns false for a rejected element and true for a stored one. An element whose range is
    /// not overridden is kept only if it is a hat switch, and it goes to the POV list. A
    /// range-overridden Generic Desktop X or Y fills its slot if that slot is empty. A second X or
    /// Y falls through to the other list, as does every other range-overridden element on an axes
    /// page. Example: X, X, then another usage gives _xAxis = first X and _other = [second X,
    /// other].
    /// </summary>
    public bool TryAddElement(HidElement element) {
        HidUsage usage = element.Usage;
        ushort usagePage = usage.UsagePage;
        if(!HidUsageClassifier.HasAxesPage(usagePage)) return false;
        ushort usageId = usage.UsageId;

        if(!element.IsRangeOverridden) {
            if(!HidUsageClassifier.IsHatSwitch(usagePage, usageId)) return false;
            _povs.Add(element);
            return true;
        }

        if(usagePage == UsagePageGenericDesktop) {
            switch(usageId) {
            case UsageX:
                if(_xAxis == null) {
                    _xAxis = element;
                    return true;
                }
                break;
            case UsageY:
                if(_yAxis == null) {
                    _yAxis = element;
                    return true;
                }
                break;
            }
        }

        _other.Add(element);
        return true;
    }

    /// <summary>
    /// Builds a new list on each call in a fixed order: X, Y, the other axes in insertion order,
    /// then the POVs.
    /// </summary>
    public List<HidElement> GetAllElements() {
        int i;
        var r = new List<HidElement>();
        if(_xAxis != null) r.Add(_xAxis);
        if(_yAxis != null) r.Add(_yAxis);
        for(i = 0; i < _other.Count; i++) r.Add(_other[i]);
        for(i = 0; i < _povs.Count; i++) r.Add(_povs[i]);
        return r;
    }

    public HidElement XAxisElement { get { return _xAxis; } }
    public HidElement YAxisElement { get { return _yAxis; } }
    public int OtherAxisCount { get { return _other.Count; } }
    public HidElement GetOtherAxis(int index) { return _other[index]; }
    /// <summary>
    /// Counts axes only and leaves POVs out, unlike HasElements. Example: X, two other axes and one
    /// POV give ElementCount 3 and PovCount 1.
    /// </summary>
    public int ElementCount { get { return _other.Count + (_xAxis != null ? 1 : 0) + (_yAxis != null ? 1 : 0); } }
    public int PovCount { get { return _povs.Count; } }
    public HidElement GetPov(int index) { return _povs[index]; }
    public bool HasElements {
        get {
            if(_xAxis != null) return true;
            if(_yAxis != null) return true;
            if(_other.Count > 0) return true;
            if(_povs.Count > 0) return true;
            return false;
        }
    }
    #endregion

    #region Debug

    public string Describe() {
        string s = "";
        if(_xAxis != null) {
            s = string.Concat(s,
                "    X Axis:\n        usagePage = ", _xAxis.Usage.UsagePage, " (0x", _xAxis.Usage.UsagePage.ToString("x"), ")\n        usage = ", _xAxis.Usage.UsageId, " (0x", _xAxis.Usage.UsageId.ToString("x"), ")\n");
        }
        if(_yAxis != null) {
            s = string.Concat(s,
                "    Y Axis:\n        usagePage = ", _yAxis.Usage.UsagePage, " (0x", _yAxis.Usage.UsagePage.ToString("x"), ")\n        usage = ", _yAxis.Usage.UsageId, " (0x", _yAxis.Usage.UsageId.ToString("x"), ")\n");
        }

        for(int i = 0; i < _other.Count; i++) {
            var o = _other[i];
            // A null entry is skipped but keeps its index, so the printed numbers still match
            // GetOtherAxis.
            if(o == null) continue;
            s = string.Concat(s,
                "    Other Axis ", i, ":\n        usagePage = ", o.Usage.UsagePage, " (0x", o.Usage.UsagePage.ToString("x"), ")\n        usage = ", o.Usage.UsageId, " (0x", o.Usage.UsageId.ToString("x"), ")\n");
        }

        for(int i = 0; i < _povs.Count; i++) {
            var o = _povs[i];
            if(o == null) continue;
            s = string.Concat(s,
                "    POV ", i, ":\n        usagePage = ", o.Usage.UsagePage, " (0x", o.Usage.UsagePage.ToString("x"), ")\n        usage = ", o.Usage.UsageId, " (0x", o.Usage.UsageId.ToString("x"), ")\n");
        }
        return s;
    }

    #endregion

}
