using QuateVia.files;
using UnityEngine;

namespace QuateVia.sound
{
	/// <summary>
	/// Plays the background music. The music is on while its volume is above zero, and can be
	/// paused, for example while the sound menu is open.
	/// </summary>
	public class MusicEngine : BaseSoundEngine
	{
		public static MusicEngine Instance { get; private set; }

		public AudioSource musicSource;

		/// <summary>
		/// The exposed mixer parameter of the music volume.
		/// </summary>
		public string musicVolumeParameter = "MusicVolume";

		private bool paused;

		private void Awake()
		{
			Instance = this;
		}

		public void PauseMusic(bool pause)
		{
			paused = pause;
			if (pause)
				musicSource.Pause();
			else
			{
				musicSource.UnPause();
				// Music that was off at zero volume starts if its volume was raised meanwhile.
				MusicToggled();
			}
		}

		/// <summary>
		/// Applies the music volume of the local settings to the mixer.
		/// </summary>
		public void LoadMusicVolume()
		{
			SetMixerVolume(musicVolumeParameter, LocalSettingsManager.Instance.MusicVolume);
		}

		/// <summary>
		/// Turns the music on or off after its volume changed: off at zero volume; on again, unless
		/// paused, above zero.
		/// </summary>
		public void MusicToggled()
		{
			bool musicOn = LocalSettingsManager.Instance.MusicVolume > 0f;
			if (!musicOn)
			{
				musicSource.Stop();
			}
			else if (!paused && !musicSource.isPlaying)
			{
				musicSource.Play();
			}
		}
	}
}
