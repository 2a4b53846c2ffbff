using System;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// An alert stored for a player under a key in PlayerAlerts.
	/// </summary>
	public class Alert
	{
		public PlayerAlertLevel AlertLevel { get; set; }

		public DateTime Timestamp { get; set; } = DateTime.UtcNow;

		/// <summary>
		/// Custom alerts are shown with their own row prefab instead of a text row.
		/// </summary>
		public virtual bool IsCustomAlert
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the text of the alert built from the localized template.
		/// </summary>
		public virtual string GetAlertText(string localizedTemplate)
		{
			return localizedTemplate;
		}
	}
}
