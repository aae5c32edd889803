/*
 * Wraps one HID element described by a property dictionary, building a tree of child elements from
 * its nested "Elements" list and exposing typed views of its entries. The constructor reads the
 * usage page and id, the optional native pointer and the report size. It then decides whether the
 * logical range is replaced: axes and multi-bit buttons get an override range computed once, and
 * LogicalMin and LogicalMax return that range instead of the raw values. ApplySignCorrection later
 * maps negative raw readings back into that unsigned range, while LogDetails, ToString and
 * CompareByUsage serve diagnostics and sorting.
 */
using System;
using System.Collections.Generic;

using Logger = Rewired.Logger;
using CollectionTools = Rewired.Utils.CollectionTools;

internal sealed class HidElement
{
    public const string ElementRefPtrKey = "ElementRefPtr";

    /// <summary>
    /// The same dictionary instance passed to the constructor, not a copy; Properties hands it out
    /// again, so edits made through it show up in every typed getter.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, object> elementProperties;
    private HidUsage usage;
    private System.Collections.Generic.List<HidElement> children;
    private System.IntPtr elementRef;
    /// <summary>
    /// True only for axis usages; multi-bit buttons set isSpecialRange instead, yet either flag
    /// makes LogicalMin and LogicalMax return the override fields.
    /// </summary>
    private readonly bool isRangeOverridden;
    private readonly bool isSpecialRange;
    private long overrideMin;
    private long overrideMax;
    /// <summary>
    /// Set only when CalculateRangeOverride falls back to a range derived from the report size.
    /// </summary>
    private bool needsSignCorrection;
    /// <summary>
    /// Two to the power of the report size for sizes of 1 to 31 bits, otherwise left at 0, which
    /// turns ApplySignCorrection into a no-op.
    /// </summary>
    private int unsignedMax;
    private uint bitSize;

    public string UsageDescription
    {
        get
        {
            return usage.FullDescription;
        }
    }

    public uint Cookie
    {
        get
        {
            // A missing cookie yields 0; a present value must be boxed as uint, since unboxing to
            // any other numeric type throws.
            if (!elementProperties.ContainsKey("ElementCookie"))
            {
                return 0U;
            }
            return (uint)elementProperties["ElementCookie"];
        }
    }

    public HidUsage Usage
    {
        get
        {
            return usage;
        }
    }

    public List<HidElement> Children
    {
        get
        {
            return children;
        }
    }

    public string Name
    {
        get
        {
            // Indexing throws KeyNotFoundException when the key is absent, as do the other
            // unguarded getters below.
            return (string)elementProperties["Name"];
        }
    }

    public bool HasNullState
    {
        get
        {
            return (bool)elementProperties["HasNullState"];
        }
    }

    public bool HasPreferredState
    {
        get
        {
            return (bool)elementProperties["HasPreferredState"];
        }
    }

    public bool IsArray
    {
        get
        {
            return (bool)elementProperties["IsArray"];
        }
    }

    public bool IsRelative
    {
        get
        {
            return (bool)elementProperties["IsRelative"];
        }
    }

    public bool IsWrapping
    {
        get
        {
            return (bool)elementProperties["IsWrapping"];
        }
    }

    public long LogicalMax
    {
        get
        {
            // During construction isRangeOverridden is still false, so for axes
            // CalculateRangeOverride reads the raw Max here.
            if (isRangeOverridden || isSpecialRange)
            {
                return overrideMax;
            }
            return (long)elementProperties["Max"];
        }
    }

    public long LogicalMin
    {
        get
        {
            if (isRangeOverridden || isSpecialRange)
            {
                return overrideMin;
            }
            return (long)elementProperties["Min"];
        }
    }

    public uint ReportSize
    {
        get
        {
            return (uint)elementProperties["ReportSize"];
        }
    }

    public System.IntPtr ElementRef
    {
        get
        {
            return elementRef;
        }
    }

    public bool IsRangeOverridden
    {
        get
        {
            return isRangeOverridden;
        }
    }

    public bool IsSpecialRange
    {
        get
        {
            return isSpecialRange;
        }
    }

    public HidElement(System.Collections.Generic.Dictionary<string, object> properties)
    {
        elementProperties = properties;
        // Both values are truncated to 16 bits when the HidUsage is built.
        uint usagePage = Rewired.Utils.CollectionTools.GetDictionaryValueSafe<uint>(elementProperties, "UsagePage");
        uint usageId = Rewired.Utils.CollectionTools.GetDictionaryValueSafe<uint>(elementProperties, "Usage");
        usage = new HidUsage((ushort)usagePage, (ushort)usageId);
        if (properties.ContainsKey(ElementRefPtrKey))
        {
            elementRef = (System.IntPtr)properties[ElementRefPtrKey];
        }
        if (elementProperties.ContainsKey("Elements"))
        {
            System.Collections.Generic.List<object> elementList = (System.Collections.Generic.List<object>)elementProperties["Elements"];
            // Recurses through CreateElements, so a nested "Elements" list yields a whole subtree
            // before this element finishes construction.
            children = CreateElements(elementList);
        }
        else
        {
            children = new System.Collections.Generic.List<HidElement>();
        }
        bitSize = ReportSize;
        // Example: an 8-bit report gives unsignedMax 256; a zero size or one of 32 bits or more
        // leaves it 0.
        if (bitSize > 0U && bitSize < 32U)
        {
            unsignedMax = 1 << (int)bitSize;
        }
        // isRangeOverridden is assigned only after CalculateRangeOverride, because while it is
        // false the calculation still reads the raw Min and Max through the getters.
        if (ShouldOverrideRange((ushort)usagePage, (ushort)usageId, out isSpecialRange))
        {
            CalculateRangeOverride();
            if (!isSpecialRange)
            {
                isRangeOverridden = true;
            }
        }
    }

    public static System.Collections.Generic.List<HidElement> CreateElements(System.Collections.Generic.List<object> rawElements)
    {
        System.Collections.Generic.List<HidElement> list = new System.Collections.Generic.List<HidElement>();
        for (int i = 0; i < rawElements.Count; i++)
        {
            // Each entry must be a Dictionary<string, object>, otherwise the cast throws.
            Dictionary<string, object> properties = (Dictionary<string, object>)rawElements[i];
            HidElement item = new HidElement(properties);
            list.Add(item);
        }
        return list;
    }

    public System.Collections.Generic.Dictionary<string, object> Properties
    {
        get
        {
            return elementProperties;
        }
    }

    public string NormalizeName(string name)
    {
        return name;
    }

    /// <summary>
    /// Maps a negative reading into the unsigned range when the range was derived from the report
    /// size; with an 8-bit report, -1 becomes 255 and -128 becomes 128. Non-negative values and
    /// elements without correction pass through unchanged.
    /// </summary>
    public int ApplySignCorrection(int value)
    {
        if (needsSignCorrection && value < 0)
        {
            value += unsignedMax;
        }
        return value;
    }

    public void LogDetails()
    {
        Rewired.Logger.Log(string.Concat(new object[]
        {
            "DDHidElement:\nusagePage = ",
            Usage.UsagePage,
            "\nusage = ",
            Usage.UsageName,
            "\ncookie = ",
            Cookie,
            "\nname = ",
            Name,
            "\nhasNullState = ",
            HasNullState,
            "\nhasPreferredState = ",
            HasPreferredState,
            "\nisArray = ",
            IsArray,
            "\nisRelative = ",
            IsRelative,
            "\nisWrapping = ",
            IsWrapping,
            "\nmaxValue = ",
            LogicalMax,
            "\nminValue = ",
            LogicalMin,
            "\nelementRef = ",
            ElementRef,
            "\nbitSize = ",
            ReportSize,
            "\nunsignedMax = ",
            unsignedMax
        }));
        // Children are logged after their parent, depth first.
        using (List<HidElement>.Enumerator enumerator = children.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                HidElement child = enumerator.Current;
                child.LogDetails();
            }
        }
    }

    public override string ToString()
    {
        string text = "";
        object[] array = new object[]
        {
            null,
            "DDHidElement:\nusagePage = ",
            Usage.UsagePage,
            "\nusage = ",
            Usage.UsageName,
            "\ncookie = ",
            Cookie,
            "\nname = ",
            Name,
            "\nhasNullState = ",
            HasNullState,
            "\nhasPreferredState = ",
            HasPreferredState,
            "\nisArray = ",
            IsArray,
            "\nisRelative = ",
            IsRelative,
            "\nisWrapping = ",
            IsWrapping,
            "\nmaxValue = ",
            LogicalMax,
            "\nminValue = ",
            LogicalMin,
            "\nelementRef = ",
            ElementRef,
            "\nbitSize = ",
            ReportSize,
            "\nunsignedMax = ",
            unsignedMax,
            "\n"
        };
        // Slot 0 holds the prefix, empty here, so the element's own block comes first.
        array[0] = text;
        text = string.Concat(array);
        using (List<HidElement>.Enumerator enumerator = children.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                HidElement child = enumerator.Current;
                // The parent's block already ends in a newline, so this leaves a blank line before
                // each child's full text, which includes its own descendants.
                text += "\n";
                text += child.ToString();
            }
        }
        return text;
    }

    /// <summary>
    /// An axis usage wins and leaves isMultiBitButton false; otherwise the multi-bit button test
    /// decides both the result and the flag.
    /// </summary>
    private bool ShouldOverrideRange(ushort usagePage, ushort usageId, out bool isMultiBitButton)
    {
        isMultiBitButton = false;
        if (HidUsageClassifier.IsAxisUsage(usagePage, usageId))
        {
            return true;
        }
        return IsMultiBitButton(usagePage, usageId, out isMultiBitButton);
    }

    private bool IsMultiBitButton(ushort usagePage, ushort usageId, out bool isMultiBitButton)
    {
        isMultiBitButton = false;
        // A one-bit field is an ordinary button and keeps its raw range.
        if (bitSize <= 1U)
        {
            return false;
        }
        isMultiBitButton = HidUsageClassifier.IsButtonUsage(Usage.UsagePage, Usage.UsageId);
        return isMultiBitButton;
    }

    private void CalculateRangeOverride()
    {
        // For a multi-bit button isSpecialRange is already true when this runs, so both getters
        // return the still-zero override fields and this branch is always taken. For an axis, a
        // reversed range or one narrower than 2, such as Min 0 and Max 1, also lands here.
        if (LogicalMin > LogicalMax || LogicalMax - LogicalMin < 2L)
        {
            int rangeSize;
            if (ReportSize > 1U && ReportSize < 32U)
            {
                // Example: a 10-bit report gives 1024, so the range becomes 0 to 1023; sizes of 1
                // bit, or 32 bits and above, fall back to 0 to 65535.
                rangeSize = (1 << (int)ReportSize);
            }
            else
            {
                rangeSize = 65536;
            }
            overrideMin = 0L;
            overrideMax = (long)(rangeSize - 1);
            needsSignCorrection = true;
            return;
        }
        // A usable declared range is kept as is and no sign correction is applied.
        overrideMin = LogicalMin;
        overrideMax = LogicalMax;
    }

    /// <summary>
    /// Orders by usage page, then by usage id, returning -1, 0 or 1 in the shape List.Sort expects
    /// from a Comparison delegate.
    /// </summary>
    public static int CompareByUsage(HidElement a, HidElement b)
    {
        uint usagePageA = a.Usage.UsagePage;
        uint usageIdA = a.Usage.UsageId;
        uint usagePageB = b.Usage.UsagePage;
        uint usageIdB = b.Usage.UsageId;
        int result;
        if (usagePageA < usagePageB)
        {
            result = -1;
        }
        else
        {
            if (usagePageA > usagePageB)
            {
                result = 1;
            }
            else
            {
                if (usageIdA < usageIdB)
                {
                    result = -1;
                }
                else
                {
                    if (usageIdA > usageIdB)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
        }
        return result;
    }
}
