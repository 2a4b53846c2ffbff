using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// Called with the sound's resource path.
	/// </summary>
	public delegate void SoundListener(string sound);

	/// <summary>
	/// Plays the sounds of a trial game, one after another. A sound is a resource path; a sound
	/// missing from Resources plays as a short silence.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class TrialSoundEngine : MonoBehaviour
	{
		private class QueuedSound
		{
			public string sound;
			public SoundListener onEnd;
			public SoundListener onStart;
			public float delay;
		}

		private const float MissingSoundSeconds = 0.5f;
		private const int Frequency = 44100;

		private readonly Queue<QueuedSound> queue = new Queue<QueuedSound>();
		private AudioSource source;
		private bool queueRunning;

		private void Awake()
		{
			source = GetComponent<AudioSource>();
		}

		/// <summary>
		/// Queues a sound to play after the delay; onStart is called when it starts and onEnd when
		/// it ends.
		/// </summary>
		public void QueueSound(string sound, SoundListener onEnd, SoundListener onStart, float delay)
		{
			QueuedSound queued = new QueuedSound();
			queued.sound = sound;
			queued.onEnd = onEnd;
			queued.onStart = onStart;
			queued.delay = delay;
			queue.Enqueue(queued);
			if (!queueRunning)
			{
				StartCoroutine(PlayQueue());
			}
		}

		private IEnumerator PlayQueue()
		{
			queueRunning = true;
			while (queue.Count > 0)
			{
				QueuedSound next = queue.Peek();
				if (next.delay > 0f)
				{
					yield return new WaitForSeconds(next.delay);
				}
				// A sound played with LoadAndPlay is let finish first.
				while (source.isPlaying)
				{
					yield return null;
				}
				LoadAndPlay(next.sound);
				if (next.onStart != null)
				{
					next.onStart(next.sound);
				}
				while (source.isPlaying)
				{
					yield return null;
				}
				queue.Dequeue();
				if (next.onEnd != null)
				{
					next.onEnd(next.sound);
				}
			}
			queueRunning = false;
		}

		/// <summary>
		/// True while any sound is queued or playing.
		/// </summary>
		public bool IsPlaying()
		{
			return queue.Count > 0 || source.isPlaying;
		}

		/// <summary>
		/// Loads the sound and plays it at once.
		/// </summary>
		public void LoadAndPlay(string sound)
		{
			AudioClip clip = Resources.Load<AudioClip>(sound);
			if (clip == null)
			{
				clip = AudioClip.Create(sound, (int)(MissingSoundSeconds * Frequency), 1, Frequency, false);
			}
			source.clip = clip;
			source.Play();
		}
	}
}
