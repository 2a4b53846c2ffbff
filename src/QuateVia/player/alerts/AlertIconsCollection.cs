using System;
using UnityEngine;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// A scriptable object holding the look of the alert icons per alert level.
	/// </summary>
	[CreateAssetMenu]
	public class AlertIconsCollection : ScriptableObject
	{
		[Serializable]
		public class AlertIcon
		{
			public Color color = Color.white;
		}

		public AlertIcon mediumAlert = new AlertIcon();
		public AlertIcon highAlert = new AlertIcon();
	}
}
