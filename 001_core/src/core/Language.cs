namespace core {
	/// <summary>
	/// The languages by their value column in Language/AllText. Column 0 holds no language, so 0 reads as unset.
	/// </summary>
	public enum Language {
		None, English, Spanish, German, French
	}
}
