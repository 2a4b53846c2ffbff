using QuateVia.files;

namespace QuateVia.sound
{
	/// <summary>
	/// Plays the sound effects.
	/// </summary>
	public class SoundEngine : BaseSoundEngine
	{
		public static SoundEngine Instance { get; private set; }

		/// <summary>
		/// The exposed mixer parameter of the effects volume.
		/// </summary>
		public string effectsVolumeParameter = "EffectsVolume";

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Applies the effects volume of the local settings to the mixer.
		/// </summary>
		public void LoadEffectsVolume()
		{
			SetMixerVolume(effectsVolumeParameter, LocalSettingsManager.Instance.EffectsVolume);
		}
	}
}
