using System;

using Rewired.Utils;

/// <summary>
/// Describes one device entry. Two entries match only when their ids, variant, hidden flag and
/// identifier are all equal.
/// </summary>
internal class DeviceBinding {
    public string Description;
    public readonly BindingLabels Labels;
    public readonly ForceFeedbackFlags ForceFeedback;
    public string Category, Suffix,
        Alias, Tag,
        Identifier, Path, Name;
    public bool IsEnabled, IsHidden;
    public string Group;
    public string Caption;
    public string Tooltip;
    public int VendorId;
    public int ProductId;
    public string Notes;
    public string Variant;
    public string Subtitle;
    public Rewired.PidVid DeviceIds;
    public Guid HashId;

    public DeviceBinding() {
        Labels = new BindingLabels();
        ForceFeedback = new ForceFeedbackFlags();
    }

    public void ComputeHashId() {
        // The casts keep only the low 16 bits of each id, so 0x12345 becomes 0x2345.
        DeviceIds = new Rewired.PidVid((ushort)ProductId, (ushort)VendorId);

        string hashSource = Identifier;
        if (!string.IsNullOrEmpty(Suffix))
            hashSource = string.Concat(Identifier, Suffix);

        // The hash is built from Identifier and Suffix, so equal identifiers with different
        // suffixes give different HashIds.
        HashId = Rewired.Utils.MiscTools.CreateGuidHashSHA1(hashSource);
    }

    /// <summary>
    /// Null never matches. Description, labels and the other text fields are not compared.
    /// </summary>
    public bool MatchesBinding(DeviceBinding other) {
        if (other == null)
            return false;
        if (VendorId != other.VendorId)
            return false;
        if (ProductId != other.ProductId)
            return false;
        if (Variant != other.Variant)
            return false;
        if (IsHidden != other.IsHidden)
            return false;
        if (Identifier != other.Identifier)
            return false;
        return true;
    }


    public class BindingLabels {
        public string Abs, Ev, Ff,
            Key, Led, Msc, Rel,
            Snd, Sw;

        public BindingLabels() {
        }
    }
}
