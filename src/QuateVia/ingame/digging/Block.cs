using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// One block of the digging ground.
	/// </summary>
	public class Block : MonoBehaviour
	{
	}
}
