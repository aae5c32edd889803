/// <summary>
/// Kinds of input element; Unknown is the zero value and so the default.
/// </summary>
internal enum InputKind {
	Unknown,
	Axis,
	Button,
	Hat,
	Ball
}
