/// <summary>
/// An Index plus fifteen independent flags, all false until set.
/// </summary>
internal class InputFlags
{
	public int Index;

	public bool Flag01;

	public bool Flag02;

	public bool Flag03;

	public bool Flag04;

	public bool Flag05;

	public bool Flag06;

	public bool Flag07;

	public bool Flag08;

	public bool Flag09;

	public bool Flag10;

	public bool Flag11;

	public bool Flag12;

	public bool Flag13;

	public bool Flag14;

	public bool Flag15;
}
