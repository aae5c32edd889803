/// <summary>
/// Holds zero value, timeout and min/max bounds; without arguments both bounds stay int.MinValue.
/// </summary>
internal class RangeConfig
{
	public int ZeroValue;

	public float Timeout;

	public int Minimum = int.MinValue;

	public int Maximum = int.MinValue;

	public RangeConfig()
	{
	}

	public RangeConfig(int minimum, int maximum, int zero, float timeout)
	{
		Minimum = minimum;
		Maximum = maximum;
		ZeroValue = zero;
		Timeout = timeout;
	}
}
