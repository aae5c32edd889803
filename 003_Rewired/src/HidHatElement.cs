/*
 * Models a directional pad field whose raw value counts positions around a circle. It turns that
 * value into an angle in steps of 4500 below 36000, or -1 for no direction. The constructor puts
 * the neutral value just outside the logical range, and Clear stores it, so a new element reports
 * -1.
 */
using System;
using Rewired.Utils;

// Directional Pad
internal class HidHatElement : HidElementBase {
    public readonly int LogicalMin;
    public readonly int LogicalMax;
    public readonly int NeutralInput;
    public readonly int OutputMin;
    public readonly int OutputMax;
    public readonly int NeutralOutput;
    public readonly uint Units;
    public readonly uint UnitsExponent;

    public readonly int ReportIndex;

    private readonly int _divisor;

    public uint RawValue;

    public int HatAngle {
        get {
            // Outside of the logical range means no direction
            if(RawValue < LogicalMin || RawValue > LogicalMax) return -1;

            // Integer division snaps to one of eight steps; for 0..15 the divisor is 2, and raw 5
            // gives 2 * 4500 = 9000.
            int angle = (int)(((long)RawValue - LogicalMin) / _divisor * 4500L);
            if(angle >= 36000) angle = 0;
            return angle;
        }
    }

    public HidHatElement(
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
        int reportIndex
    ) : base(reportId, usagePage, usage, dataIndex, bitSize) {
        this.LogicalMin = logicalMin;
        this.LogicalMax = logicalMax;
        this.Units = units;
        this.UnitsExponent = unitsExp;
        this.ReportIndex = reportIndex;

        NeutralInput = logicalMin - 1;
        if(NeutralInput < 0) {
            // If min - 1 is negative, max + 1 is used instead; for 0..7 the neutral value is 8,
            // which HatAngle reports as -1.
            NeutralInput = logicalMax + 1;
        }

        NeutralOutput = -1;
        int hatCompensationValue = logicalMax - logicalMin + 1;
        // Clamped to at least 1 so that ranges of fewer than eight values do not divide by zero.
        _divisor = MathTools.Clamp((hatCompensationValue / 8), 1, Int32.MaxValue);

        Clear();
    }

    public override void Clear() {
        this.RawValue = (uint)NeutralInput;
    }
}
