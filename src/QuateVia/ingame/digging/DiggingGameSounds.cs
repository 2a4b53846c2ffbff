using System.Collections;
using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// Sounds of the digging game: one-shots (clank, footsteps) on one source, the digging sounds
	/// looped on another for the given duration.
	/// </summary>
	public class DiggingGameSounds : MonoBehaviour
	{
		[SerializeField]
		private AudioSource effectSource;

		[SerializeField]
		private AudioSource diggingSource;

		[SerializeField]
		private AudioClip clankSound;

		[SerializeField]
		private AudioClip dirtDiggingSound;

		[SerializeField]
		private AudioClip rockDiggingSound;

		[SerializeField]
		private AudioClip[] footstepSounds;

		public void PlayClankSound()
		{
			effectSource.PlayOneShot(clankSound);
		}

		public IEnumerator PlayDirtDiggingSound(float duration)
		{
			return PlayDiggingSound(dirtDiggingSound, duration);
		}

		public IEnumerator PlayRockDiggingSound(float duration)
		{
			return PlayDiggingSound(rockDiggingSound, duration);
		}

		/// <summary>
		/// The step id picks the sound, so the feet sound different.
		/// </summary>
		public void PlayFootstepSound(int stepId)
		{
			effectSource.PlayOneShot(footstepSounds[stepId % footstepSounds.Length]);
		}

		private IEnumerator PlayDiggingSound(AudioClip clip, float duration)
		{
			diggingSource.clip = clip;
			diggingSource.loop = true;
			diggingSource.Play();
			yield return new WaitForSeconds(duration);
			diggingSource.Stop();
		}
	}
}
