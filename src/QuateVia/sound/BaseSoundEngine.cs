using System;
using UnityEngine;
using UnityEngine.Audio;

namespace QuateVia.sound
{
	/// <summary>
	/// Base of the sound engines: sets volumes on the audio mixer.
	/// </summary>
	public class BaseSoundEngine : MonoBehaviour
	{
		/// <summary>
		/// The gain the mixer treats as silence, in decibels.
		/// </summary>
		public const float MinGain = -80f;

		public AudioMixer audioMixer;

		/// <summary>
		/// Converts a volume from 0 to 1 into the mixer's gain in decibels: 1 is 0 dB, 0.5 about
		/// -6 dB, and 0 (or anything at or below -80 dB) is -80 dB.
		/// </summary>
		public static float VolumeToGain(float volume)
		{
			if (volume <= 0f) return MinGain;
			return Math.Max(MinGain, 20f * (float)Math.Log10(volume));
		}

		/// <summary>
		/// Sets the exposed mixer parameter to the gain of the volume.
		/// </summary>
		protected void SetMixerVolume(string parameterName, float volume)
		{
			audioMixer.SetFloat(parameterName, VolumeToGain(volume));
		}
	}
}
