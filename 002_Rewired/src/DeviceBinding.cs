using System;

using Rewired.Utils;

/// <summary>
/// Describes one device entry. Two entries match only when their ids, product name, bluetooth flag
/// and identifier are all equal.
/// </summary>
internal class DeviceBinding {
    public string ParentSysPath;
    public readonly CapabilityMasks Capabilities;
    public readonly ForceFeedbackFlags ForceFeedback;
    public string SysPath, SysName,
        SysNum, DevNode,
        Identifier, DevType, Name;
    public bool IsInitialized, IsBluetooth;
    public string BusType;
    public string BluetoothAddress;
    public string Version;
    public int VendorId;
    public int ProductId;
    public string Manufacturer;
    public string ProductName;
    public string SerialNumber;
    public Rewired.PidVid DeviceIds;
    public Guid HashId;

    public DeviceBinding() {
        Capabilities = new CapabilityMasks();
        ForceFeedback = new ForceFeedbackFlags();
    }

    public void ComputeHashId() {
        // The casts keep only the low 16 bits of each id, so 0x12345 becomes 0x2345.
        DeviceIds = new Rewired.PidVid((ushort)ProductId, (ushort)VendorId);

        string hashSource = Identifier;
        if (!string.IsNullOrEmpty(SysName))
            hashSource = string.Concat(Identifier, SysName);

        // The hash is built from Identifier and SysName, so equal identifiers with different
        // sys names give different HashIds.
        HashId = Rewired.Utils.MiscTools.CreateGuidHashSHA1(hashSource);
    }

    /// <summary>
    /// Null never matches. The sys paths, capabilities and the other text fields are not compared.
    /// </summary>
    public bool MatchesBinding(DeviceBinding other) {
        if (other == null)
            return false;
        if (VendorId != other.VendorId)
            return false;
        if (ProductId != other.ProductId)
            return false;
        if (ProductName != other.ProductName)
            return false;
        if (IsBluetooth != other.IsBluetooth)
            return false;
        if (Identifier != other.Identifier)
            return false;
        return true;
    }


    public class CapabilityMasks {
        public string Abs, Ev, Ff,
            Key, Led, Msc, Rel,
            Snd, Sw;

        public CapabilityMasks() {
        }
    }
}
