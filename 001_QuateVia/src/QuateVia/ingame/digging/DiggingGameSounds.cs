using System;
using System.Collections;
using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// Sounds of the digging game; the digging sounds last about the given duration.
	/// </summary>
	public class DiggingGameSounds : MonoBehaviour
	{
		public void PlayClankSound()
		{
			throw new NotImplementedException();
		}

		public IEnumerator PlayDirtDiggingSound(float duration)
		{
			throw new NotImplementedException();
		}

		public IEnumerator PlayRockDiggingSound(float duration)
		{
			throw new NotImplementedException();
		}

		public void PlayFootstepSound(int stepId)
		{
			throw new NotImplementedException();
		}
	}
}
