namespace QuateVia.levels
{
	public class TrialSettings
	{
		/// <summary>
		/// Folder from which the item sounds are loaded.
		/// </summary>
		public string soundFolder;
	}
}
