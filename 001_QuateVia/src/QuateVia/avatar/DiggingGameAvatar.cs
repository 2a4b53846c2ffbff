using System;
using System.Collections;
using QuateVia.ingame.digging;
using UnityEngine;

namespace QuateVia.avatar
{
	/// <summary>
	/// Animations of the avatar in the digging game, each run as a coroutine.
	/// </summary>
	public class DiggingGameAvatar : MonoBehaviour
	{
		public IEnumerator HitObstacle(Transform blockGroup, float blockWidth, Color color)
		{
			throw new NotImplementedException();
		}

		public IEnumerator DigDirt(DigStep direction, float duration, float distance)
		{
			throw new NotImplementedException();
		}

		public IEnumerator DigRock(Transform blockGroup, DigStep direction, float duration, float distance, Color rockColor)
		{
			throw new NotImplementedException();
		}

		public IEnumerator Walk(DigStep direction, float duration)
		{
			throw new NotImplementedException();
		}
	}
}
