using System;
using QuateVia.Analysis;
using QuateVia.avatar;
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

		public Player(long playerID)
		{
			this.playerID = playerID;
			MiniLogs = new PlayerMiniLogs(this);
		}

		/// <summary>
		/// Cleans a typed player name or search term.
		/// </summary>
		public static string CleanPlayerName(string name)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Loads progressOverview from local storage, and the alerts too if loadAlerts is set.
		/// </summary>
		public void LoadLocalProgressOverview(bool loadAlerts = true)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Loads progress and playedLevels from local storage.
		/// </summary>
		public void LoadLocalPlayerProgress()
		{
			throw new NotImplementedException();
		}

		public void LoadLocalAnalysisData()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Applies the avatar colours stored in the progress.
		/// </summary>
		public void LoadAvatarColors()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Loads Alerts from progressOverview.
		/// </summary>
		public void LoadAlerts()
		{
			throw new NotImplementedException();
		}

		public void SaveLocalData()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Updates progressOverview from the progress.
		/// </summary>
		public void UpdateProgressOverview()
		{
			throw new NotImplementedException();
		}
	}
}
