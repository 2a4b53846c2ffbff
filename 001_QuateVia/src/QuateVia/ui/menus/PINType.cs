namespace QuateVia.ui.menus
{
	/// <summary>
	/// The kind of the codes that make up a PIN; its number is the prefix of the stored PIN.
	/// </summary>
	public enum PINType
	{
		Digits,
		Letters,
		Pictures
	}
}
