using System;
using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// Shakes the camera it is on.
	/// </summary>
	public class CameraShake : MonoBehaviour
	{
		public void Shake(float duration)
		{
			throw new NotImplementedException();
		}
	}
}
