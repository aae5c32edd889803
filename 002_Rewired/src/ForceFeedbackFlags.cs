/// <summary>
/// The force-feedback effects a device reports, plus how many effects it can hold at once; all
/// false until set.
/// </summary>
internal class ForceFeedbackFlags
{
	public int EffectCount;

	public bool Sine;

	public bool Constant;

	public bool Square;

	public bool Triangle;

	public bool SawUp;

	public bool SawDown;

	public bool Ramp;

	public bool Spring;

	public bool Friction;

	public bool Damper;

	public bool Inertia;

	public bool Custom;

	public bool Gain;

	public bool Autocenter;

	public bool Rumble;
}
