/*
 * Writes informational messages to Unity's console log through Debug.Log.
 */
using UnityEngine;

namespace QuateVia
{
	public static class ErrorLog
	{
		public static void LogInfo(string message)
		{
			Debug.Log(message);
		}
	}
}
