/// <summary>
/// Holds the position and identity of one HID report field, and for axis fields turns raw report
/// values into scaled output. The constructor normalizes the logical range, deriving it from the
/// bit size when the reported range is unusable. It also picks a neutral input and fixes the output
/// range at -65535..65535. Signed fields set up a mask so that Value can sign-extend raw bits
/// before mapping them. Clear resets RawValue to the neutral input, so a new or cleared element
/// reads NeutralOutput until RawValue is written.
/// </summary>
internal abstract class HidElementBase {
    public readonly ushort UsagePage;
    public readonly ushort Usage;
    public readonly int DataIndex;
    public readonly int BitSize;
    public readonly byte ReportId;

    public abstract void Clear();

    public HidElementBase(byte reportId, ushort usagePage, ushort usage, int dataIndex, int bitSize) {
        this.ReportId = reportId;
        this.UsagePage = usagePage;
        this.Usage = usage;
        this.DataIndex = dataIndex;
        this.BitSize = bitSize;
    }
}

/// <summary>
/// HID element data from a variable
/// </summary>
internal class HidAxisElement : HidElementBase {
    public readonly bool IsSigned;
    private int _bitMask;
    private int _bitMask_NegativePart;
    private bool _bitMaskEnabled;

    public readonly int LogicalMin;
    public readonly int LogicalMax;
    public readonly int NeutralInput;

    public readonly int OutputMin;
    public readonly int OutputMax;
    public readonly int NeutralOutput;
     
    public readonly uint Units;
    public readonly uint UnitsExponent;

    public readonly int ReportIndex;

    public uint RawValue;

    public virtual int Value {
        get {
            int value = (int)RawValue;
            if(IsSigned && _bitMaskEnabled) {
                // Negative number is support by masking. 
                if(value > _bitMask_NegativePart) {
                    // For an 8-bit field the mask is -256 and the threshold is 127, so raw 200
                    // becomes -56 while raw 127 stays 127.
                    value += _bitMask;
                }
            }

            // Return neutral output if raw value is at the neutral input
            if(value == NeutralInput)
                return NeutralOutput;

            // Linear map from the logical range to the output range, truncated toward zero; for
            // unsigned 0..255, raw 0 gives -65535 and raw 255 gives 65535.
            return (int)Map((float)value, (float)LogicalMin, (float)LogicalMax, (float)OutputMin, (float)OutputMax);
        }
    }

    public HidAxisElement(
        byte reportId,
        ushort usagePage,
        ushort usage,
        int dataIndex,
        int bitSize,
        int logicalMin,
        int logicalMax,
        int physicalMin,
        int physicalMax,
        uint units,
        uint unitsExp,
        int reportIndex,
        bool isAxisButton
    ) : base(reportId, usagePage, usage, dataIndex, bitSize) {
        this.LogicalMin = logicalMin;
        this.LogicalMax = logicalMax;
        this.Units = units;
        this.UnitsExponent = unitsExp;

        this.ReportIndex = reportIndex;

        // Has a sign bit?
        IsSigned = (logicalMin < 0 || logicalMax < 0); 

        if(logicalMin > logicalMax || logicalMax - logicalMin < 2) {
            // Unusable logical range, derive it from the bit size
            if(logicalMin == 0 && logicalMax < 0 && physicalMin == 0 && physicalMax < 0) {
                IsSigned = false;
            }

            if(bitSize > 1 && bitSize < 32) {
                // For a bit size of 8: signed gives -128..127 with neutral 0, unsigned gives
                // 0..255 with neutral 128.
                int datarange = (1 << bitSize);
                if(IsSigned) {
                    NeutralInput = 0;
                    LogicalMin = (datarange >> 1) * -1;
                    LogicalMax = (datarange >> 1) - 1;
                } else {
                    NeutralInput = datarange >> 1;
                    LogicalMin = 0;
                    LogicalMax = datarange - 1;
                }
            } else if(IsSigned) {
                // Bit sizes outside 2..31 fall back to a 16-bit range.
                NeutralInput = 0;
                LogicalMin = -32768;
                LogicalMax = 32767;
            } else {
                NeutralInput = 32768;
                LogicalMin = 0;
                LogicalMax = 65535;
            }
        } else {
            // Half the range width, e.g. 127 for 0..255, so raw 127 reads exactly NeutralOutput.
            NeutralInput = (LogicalMax - LogicalMin) / 2;
        }

        NeutralOutput = 0;
        OutputMin = -65535;
        OutputMax = 65535;

        if(IsSigned) {
            // Negative values are sign extended on every read
            SetupBitMask();
            // Uses the constructor arguments rather than the fields that may have been derived
            // above; for -128..127 this gives 0.
            NeutralInput = logicalMax + 1 + logicalMin;
        } else if(isAxisButton) {
            // Axis buttons rest at 0 and map 0..LogicalMax onto 0..65535, so a released button
            // reads 0.
            LogicalMin = 0;
            NeutralInput = 0;
            OutputMin = 0;
        }

        Clear();
    }

    public override void Clear() {
        this.RawValue = (uint)NeutralInput;
    }

    /// <summary>
    /// Maps a float value [a; b] to an output value [output_a; output_b].
    /// </summary>
    private static float Map(float value, float a, float b, float output_a, float output_b) {
        float result;

        float diff = b - a;
        // A zero-width range would divide by zero, so the low output end is returned instead.
        if(Rewired.Utils.MathTools.Approximately(diff, 0.0f)) {
            result = output_a;
        } else {
            float output_diff = output_b - output_a;
            result = ((value - a) * output_diff) / diff + output_a;
        }

        return result;
    }

    /// <summary>
    /// Maps an integer value [a; b] to an output value [output_a; output_b], guaranteed integral.
    /// </summary>
    private static int Map(int value, int a, int b, int output_a, int output_b) {
        long result;

        int diff = b - a;
        if(diff == 0) {
            result = output_a;
        } else {
            int output_diff = output_b - output_a;
            // Multiplying in long keeps (value - a) * output_diff from overflowing int; e.g. 128
            // in 0..255 mapped to -65535..65535 gives 16776960 / 255 - 65535 = 257.
            result = ((long)(value - a) * output_diff) / diff + output_a;
        }

        return (int)result;
    }

    private void SetupBitMask() {
        // Sizes outside 1..31 leave the mask disabled, so Value then skips sign extension.
        if(BitSize <= 0 || BitSize >= 32) return;

        int datarange = (1 << BitSize);
        int sign = datarange >> 1;
        // Raw values above this threshold have the sign bit set, and adding the mask, minus
        // 2^BitSize, makes them negative.
        _bitMask_NegativePart = sign - 1;
        _bitMask = datarange * -1;
        this._bitMaskEnabled = true;
    }
}
