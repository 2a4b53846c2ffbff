using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QuateVia.Analysis;
using QuateVia.avatar;
using QuateVia.files;
using QuateVia.player.alerts;
using UnityEngine;

namespace QuateVia.player
{
	/// <summary>
	/// A player and the data kept for them. A negative playerID belongs to a local player not yet
	/// registered to the server; localPlayerID keeps the local ID after registration. Points and
	/// timestamps track which game state, local or the server's, is newer.
	/// </summary>
	public class Player
	{
		public long playerID;
		public long localPlayerID;
		public string playerName;
		public Gender gender;
		public bool excludedFromAnalysis;
		public DateTime createdTimeStamp;

		/// <summary>
		/// The player's PIN; null when none is set.
		/// </summary>
		public string passCode;

		public bool isShared;
		public bool readOnly;

		public string ResearchCode { get; set; }
		public string ImmigrantContentLanguage { get; set; }

		public PlayerAvatarSettings avatarSettings;

		/// <summary>
		/// Null until loaded.
		/// </summary>
		public PlayerProgress progress;

		/// <summary>
		/// Null until loaded.
		/// </summary>
		public ProgressOverview progressOverview;

		/// <summary>
		/// Null until loaded.
		/// </summary>
		public AnalysisData analysisData;

		public PlayedLevels playedLevels;

		public PlayerMiniLogs MiniLogs { get; private set; }
		public PlayerAlerts Alerts { get; private set; }
		public Texture2D Thumbnail { get; private set; }

		/// <summary>
		/// The timestamp of the newest game state known to be on the server.
		/// </summary>
		public DateTime CurrentKnownServerDataTimeStamp { get; set; }

		/// <summary>
		/// The timestamp of the server game state the local data was built on.
		/// </summary>
		public DateTime LoadedServerDataTimeStamp { get; set; }

		public DateTime ProfileLoadedFromServerTimeStamp { get; set; }
		public DateTime LatestMinilogOnServer { get; set; }
		public DateTime LatestDownloadedMinilog { get; set; }
		public long LocalZalnenorPoints { get; set; }
		public long ServerZalnenorPoints { get; set; }

		internal const string PROGRESS_FILE = "progress";
		internal const string OVERVIEW_FILE = "overview";
		private const string ALERTS_KEY = "alerts";

		public Player(long playerID)
		{
			this.playerID = playerID;
			MiniLogs = new PlayerMiniLogs(this);
		}

		/// <summary>
		/// Cleans a typed player name or search term: letters, digits, hyphens and apostrophes are
		/// kept, and a run of white space becomes one space, never a leading one.
		/// </summary>
		public static string CleanPlayerName(string name)
		{
			StringBuilder clean = new StringBuilder();
			foreach (char c in name ?? "")
			{
				if (char.IsWhiteSpace(c))
				{
					if (clean.Length > 0 && clean[clean.Length - 1] != ' ')
					{
						clean.Append(' ');
					}
				}
				else if (char.IsLetterOrDigit(c) || c == '-' || c == '\'')
				{
					clean.Append(c);
				}
			}
			return clean.ToString();
		}

		/// <summary>
		/// Loads progressOverview from local storage, and the alerts too if loadAlerts is set. A
		/// player without a stored overview gets an empty one.
		/// </summary>
		public void LoadLocalProgressOverview(bool loadAlerts = true)
		{
			progressOverview = new ProgressOverview();
			FileInfo file = DataStorage.Instance.GetPlayerGameFile(playerID, OVERVIEW_FILE);
			if (file.Exists)
			{
				progressOverview.Deserialize(FileOperations.ReadBinaryFileBytesAuto(file));
			}
			if (loadAlerts)
			{
				LoadAlerts();
			}
		}

		/// <summary>
		/// Loads progress and playedLevels from local storage; a player without stored progress
		/// gets an empty one.
		/// </summary>
		public void LoadLocalPlayerProgress()
		{
			progress = new PlayerProgress();
			progress.PlayerID = playerID;
			FileInfo file = DataStorage.Instance.GetPlayerGameFile(playerID, PROGRESS_FILE);
			if (file.Exists)
			{
				progress.Deserialize(FileOperations.ReadBinaryFileBytesAuto(file));
			}
			playedLevels = new PlayedLevels(progress);
		}

		public void LoadLocalAnalysisData()
		{
			analysisData = AnalysisData.LoadFromFile(playerID);
		}

		/// <summary>
		/// Applies the avatar's look after the progress was replaced. The look is kept in the
		/// avatar settings, which a player without stored ones gets new.
		/// </summary>
		public void LoadAvatarColors()
		{
			if (avatarSettings == null)
			{
				avatarSettings = new PlayerAvatarSettings(playerID, gender);
			}
		}

		/// <summary>
		/// Loads Alerts from progressOverview, where UpdateProgressOverview stores them a line each.
		/// </summary>
		public void LoadAlerts()
		{
			Alerts = new PlayerAlerts();
			foreach (string line in progressOverview.GetString(ALERTS_KEY, "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = line.Split('\t');
				Alert alert = (Alert)Activator.CreateInstance(typeof(Alert).Assembly.GetType(parts[1]));
				alert.AlertLevel = (PlayerAlertLevel)int.Parse(parts[2]);
				alert.Timestamp = new DateTime(long.Parse(parts[3]), DateTimeKind.Utc);
				if (alert is DetailedAlert)
				{
					((DetailedAlert)alert).AdditionalInfo = parts[4];
				}
				Alerts.SetAlert(parts[0], alert);
			}
		}

		/// <summary>
		/// Saves the player and the loaded parts of their data.
		/// </summary>
		public void SaveLocalData()
		{
			PlayerHandler.SavePlayerToDisk(this);
			if (progress != null)
			{
				progress.SaveToDisk(progress.Serialize());
			}
			if (analysisData != null)
			{
				analysisData.SaveToDisk(analysisData.Serialize());
			}
		}

		/// <summary>
		/// Updates progressOverview with the player's alerts and saves it.
		/// </summary>
		public void UpdateProgressOverview()
		{
			if (progressOverview == null)
			{
				LoadLocalProgressOverview();
			}
			StringBuilder stored = new StringBuilder();
			if (Alerts != null)
			{
				foreach (KeyValuePair<string, Alert> pair in Alerts.GetAlertsAsList())
				{
					DetailedAlert detailed = pair.Value as DetailedAlert;
					stored.Append(pair.Key).Append('\t').Append(pair.Value.GetType().FullName).Append('\t').Append((int)pair.Value.AlertLevel)
						.Append('\t').Append(pair.Value.Timestamp.Ticks).Append('\t').Append(detailed != null ? detailed.AdditionalInfo : "").Append('\n');
				}
			}
			progressOverview.SetString(ALERTS_KEY, stored.Length > 0 ? stored.ToString() : null);
			progressOverview.SaveToDisk(playerID);
		}
	}
}
