namespace QuateVia.user
{
	/// <summary>
	/// A user's own settings.
	/// </summary>
	public class UserSettings
	{
		/// <summary>
		/// Whether the administrator password is asked before the player manager opens.
		/// </summary>
		public bool askForPlayerManagerPassword;
	}
}
