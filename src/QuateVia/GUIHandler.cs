namespace QuateVia
{
	/// <summary>
	/// State of the GUI as a whole.
	/// </summary>
	public static class GUIHandler
	{
		/// <summary>
		/// When set, the screen behind a modal dialog is drawn in grey.
		/// </summary>
		public static bool GrayScaleEnabled { get; set; }
	}
}
