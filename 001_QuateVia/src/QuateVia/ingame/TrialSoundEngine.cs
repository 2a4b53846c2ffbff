using System;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// Called with the sound's resource path.
	/// </summary>
	public delegate void SoundListener(string sound);

	/// <summary>
	/// Plays the sounds of a trial game, one after another.
	/// </summary>
	public class TrialSoundEngine : MonoBehaviour
	{
		/// <summary>
		/// Queues a sound to play after the delay; onStart is called when it starts and onEnd when
		/// it ends.
		/// </summary>
		public void QueueSound(string sound, SoundListener onEnd, SoundListener onStart, float delay)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// True while any sound is queued or playing.
		/// </summary>
		public bool IsPlaying()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Loads the sound and plays it at once.
		/// </summary>
		public void LoadAndPlay(string sound)
		{
			throw new NotImplementedException();
		}
	}
}
