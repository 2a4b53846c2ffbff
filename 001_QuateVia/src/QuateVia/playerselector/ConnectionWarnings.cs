using UnityEngine;

namespace QuateVia.playerselector
{
	/// <summary>
	/// The connection warnings shown beside the signed-in user's name.
	/// </summary>
	public class ConnectionWarnings : MonoBehaviour
	{
	}
}
