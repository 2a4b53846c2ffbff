using QuateVia.connection;
using UnityEngine;

namespace QuateVia.playerselector
{
	/// <summary>
	/// The connection warnings shown beside the signed-in user's name: the warning shows while the
	/// game server cannot be reached or its last reply failed.
	/// </summary>
	public class ConnectionWarnings : MonoBehaviour
	{
		/// <summary>
		/// The warning that is switched on and off.
		/// </summary>
		public GameObject warning;

		private void Update()
		{
			warning.SetActive(!GameServer.ConnectionAvailable);
		}
	}
}
