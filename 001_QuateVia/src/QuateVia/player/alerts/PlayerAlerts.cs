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

		public static string GetAlertTooltip(string key, Alert alert)
		{
			throw new NotImplementedException();
		}
	}
}
