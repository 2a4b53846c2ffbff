using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace QuateVia.files
{
	/// <summary>
	/// The settings of this device (volumes, resolution choice), kept in a text file of
	/// "name=value" lines in the data folder of the launch configuration.
	/// </summary>
	public class LocalSettingsManager
	{
		public const string FileName = "LocalSettings.txt";

		public static LocalSettingsManager Instance { get; private set; }

		/// <summary>
		/// Reads the settings from the data folder of the launch configuration.
		/// </summary>
		public static void CreateInstance()
		{
			Instance = new LocalSettingsManager(new FileInfo(Path.Combine(LaunchConfig.Instance.DataFolder, FileName)));
		}

		private readonly FileInfo file;

		/// <summary>
		/// Music volume from 0 to 1.
		/// </summary>
		public float MusicVolume { get; set; }

		/// <summary>
		/// Sound effects volume from 0 to 1.
		/// </summary>
		public float EffectsVolume { get; set; }

		/// <summary>
		/// When set, the game picks the best resolution for the screen itself.
		/// </summary>
		public bool UseOptimalResolution { get; set; }

		private LocalSettingsManager(FileInfo file)
		{
			this.file = file;
			MusicVolume = 1f;
			EffectsVolume = 1f;
			UseOptimalResolution = true;
			Load();
		}

		private void Load()
		{
			if (!file.Exists) return;

			var values = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(file.FullName))
			{
				int separator = line.IndexOf('=');
				if (separator > 0)
					values[line.Substring(0, separator)] = line.Substring(separator + 1);
			}

			string value;
			if (values.TryGetValue("MusicVolume", out value))
				MusicVolume = float.Parse(value, CultureInfo.InvariantCulture);
			if (values.TryGetValue("EffectsVolume", out value))
				EffectsVolume = float.Parse(value, CultureInfo.InvariantCulture);
			if (values.TryGetValue("UseOptimalResolution", out value))
				UseOptimalResolution = bool.Parse(value);
		}

		/// <summary>
		/// Writes the settings to the file.
		/// </summary>
		public void SaveChanges()
		{
			file.Directory.Create();
			File.WriteAllLines(file.FullName, new[]
			{
				"MusicVolume=" + MusicVolume.ToString(CultureInfo.InvariantCulture),
				"EffectsVolume=" + EffectsVolume.ToString(CultureInfo.InvariantCulture),
				"UseOptimalResolution=" + UseOptimalResolution
			});
		}
	}
}
