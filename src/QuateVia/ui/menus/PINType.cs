namespace QuateVia.ui.menus
{
	/// <summary>
	/// The kind of the codes that make up a PIN; its number is the prefix of the stored PIN.
	/// </summary>
	public enum PINType
	{
		/// <summary>
		/// Each code is the 1-based number of a picture, 1 to 9.
		/// </summary>
		TYPE_DIGITS
	}
}
