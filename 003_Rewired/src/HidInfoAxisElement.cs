/// <summary>
/// Axis element created from HID info that reports its raw value unchanged.
/// </summary>
internal class HidInfoAxisElement : HidAxisElement {
    public override int Value => (int)RawValue;

    public HidInfoAxisElement(Rewired.HID.HIDControllerElement.HIDInfo hidInfo) :
        base(0, hidInfo.usagePage, hidInfo.usage, 0, 0, 0, 0, 0, 0, 0, 0, 0, false) {
    }
}
