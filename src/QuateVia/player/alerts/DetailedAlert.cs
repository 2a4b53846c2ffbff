namespace QuateVia.player.alerts
{
	/// <summary>
	/// An alert carrying extra information that is formatted into the alert text.
	/// </summary>
	public class DetailedAlert : Alert
	{
		public string AdditionalInfo { get; set; }

		public DetailedAlert()
		{
		}

		public override string GetAlertText(string localizedTemplate)
		{
			return string.Format(localizedTemplate, AdditionalInfo);
		}
	}
}
