namespace QuateVia.adaptation
{
	/// <summary>
	/// The case in which letters are shown. The game settings use the upper-case names, the
	/// player settings the others; both name the same four values.
	/// </summary>
	public enum ItemCase
	{
		/// <summary>
		/// Chosen by the adaptation.
		/// </summary>
		Automatic,
		Lower,
		Upper,
		/// <summary>
		/// Both cases.
		/// </summary>
		All,

		NO_CASE = Automatic,
		LOWER_CASE = Lower,
		UPPER_AND_LOWER = All
	}
}
