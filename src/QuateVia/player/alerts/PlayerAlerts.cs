using System;
using System.Collections.Generic;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// The alerts of one player, keyed by alert ID.
	/// </summary>
	public class PlayerAlerts
	{
		private Dictionary<string, Alert> alerts = new Dictionary<string, Alert>();

		public bool HasAlerts
		{
			get
			{
				return alerts.Count > 0;
			}
		}

		public void SetAlert(string key, Alert alert)
		{
			alerts[key] = alert;
		}

		/// <summary>
		/// Sets a DetailedAlert of the level under the key, or removes the key's alert for NoAlert.
		/// </summary>
		public void SetAlert(string key, PlayerAlertLevel level, string additionalInfo, DateTime timestamp)
		{
			alerts.Remove(key);
			if (level != PlayerAlertLevel.NoAlert)
			{
				alerts[key] = new DetailedAlert { AlertLevel = level, AdditionalInfo = additionalInfo, Timestamp = timestamp };
			}
		}

		public void RemoveAlert(string key)
		{
			alerts.Remove(key);
		}

		/// <summary>
		/// Returns the alert stored under the key, or null.
		/// </summary>
		public Alert GetAlert(string key)
		{
			Alert alert;
			if (alerts.TryGetValue(key, out alert))
			{
				return alert;
			}
			return null;
		}

		public List<KeyValuePair<string, Alert>> GetAlertsAsList()
		{
			return new List<KeyValuePair<string, Alert>>(alerts);
		}

		public void Clear()
		{
			alerts.Clear();
		}

		/// <summary>
		/// The localized rule of the key's alert, with the time of the data it was found in.
		/// </summary>
		public static string GetAlertTooltip(string key, Alert alert)
		{
			return string.Format(Language.Get("playerManager_alertTooltip_" + key), alert.Timestamp.ToLocalTime());
		}
	}
}
