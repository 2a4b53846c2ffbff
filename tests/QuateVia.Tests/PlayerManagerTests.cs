using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.files;
using QuateVia.Host;
using QuateVia.player;
using QuateVia.player.alerts;
using QuateVia.Protobuf.Logging;
using QuateVia.ui.menus;
using QuateVia.user;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static QuateVia.Tests.HostJobTests;

namespace QuateVia.Tests
{
	/// <summary>
	/// The jobs of issue 9 through the host's PlayerManager scene, with players made by the game's
	/// own classes, and the rules they rest on.
	/// </summary>
	[Collection("Engine")]
	public class PlayerManagerTests : IDisposable
	{
		private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "QuateVia9_" + Guid.NewGuid().ToString("N"));
		private const string List = "Canvas/PlayersScroll/PlayersList";

		public void Dispose()
		{
			PlayerDataSaver.Instance.SaveToDisk();
			ProgressDialogUI.CloseProgressDialog();
			EngineHost.Reset();
			EngineHost.LogWriter = Console.Error;
			Commands.Output = Console.Out;
			if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
		}

		/// <summary>Starts the game; the first start makes Anna (10 min, medium alert), Bertta
		/// (shared, 90 min, 90 % correct), Cecilia (content language AR, high alert) and Daniel,
		/// who is archived.</summary>
		private void Start(string edition = "MeetFrequencies_1", string account = null)
		{
			bool first = !Directory.Exists(dataFolder);
			Commands.Output = TextWriter.Null;
			Scenes.Setup(new HostOptions { Edition = edition, DataFolder = dataFolder, Account = account, Password = "secret" });
			EngineHost.LogWriter = TextWriter.Null;
			Scenes.Start();
			if (!first) return;
			PlayerGroup all = UserHandler.Instance.CurrentUser.LoadDefaultGroup(), archived = UserHandler.Instance.CurrentUser.LoadArchivedGroup();
			string[] names = { "Anna", "Bertta", "Cecilia", "Daniel" };
			for (int i = 0; i < names.Length; i++)
			{
				Player p = new Player(-1 - i) { playerName = names[i], isShared = i == 1, createdTimeStamp = new DateTime(2020 + i, 1, 1, 12, 0, 0) };
				PlayerHandler.SavePlayerToDisk(p);
				p.LoadLocalProgressOverview();
				p.progressOverview.totalLevelTime = new long[] { 600000, 5400000, 60000, 0 }[i];
				p.progressOverview.totalCorrectPercentage = new[] { 0.5f, 0.9f, 0.2f, 0f }[i];
				p.progressOverview.lastPlayedTimeStamp = new DateTime(2025, 5, 10 - i, 12, 0, 0, DateTimeKind.Utc);
				if (i == 2) p.progressOverview.SetString("immigrantContentLang", "AR");
				if (i == 0 || i == 2) p.Alerts.SetAlert("lowReadingLevel", new Alert { AlertLevel = i == 0 ? PlayerAlertLevel.MediumAlert : PlayerAlertLevel.HighAlert });
				p.UpdateProgressOverview();
				all.AddPlayer(p);
			}
			all.SaveToFile();
			UserHandler.Instance.CurrentUser.CurrentGroup = all;
			archived.playerIDs.Add(-4);
			archived.SaveToFile();
		}

		private static string Text(string path) => Find(path).GetComponent<TMP_Text>().text;

		private static List<string> Names()
		{
			List<string> names = new List<string>();
			Transform list = Find(List).transform;
			for (int i = 0; i < list.childCount; i++) names.Add(list.GetChild(i).GetComponent<PlayerManagerElement>().playerName);
			return names;
		}

		[Fact]
		public void TheCardsShowTheGroupsPlayersWithTheirValuesAlertsAndLanguageButNotTheArchivedOnes()
		{
			Start("KirjaintenAanne");
			Run("scene PlayerManager");
			Assert.Equal(new[] { "Anna", "Bertta", "Cecilia" }, Names());
			Assert.Equal("1h 30m", Text(List + "/PlayerCard(Clone)[1]/levelPlayTime"));
			Assert.Equal("09.05.2025", Text(List + "/PlayerCard(Clone)[1]/lastPlayedTime"));
			Assert.True(Shown(List + "/PlayerCard(Clone)[1]/sharedIcon"));
			Assert.False(Shown(List + "/PlayerCard(Clone)[0]/sharedIcon"));
			Assert.Equal("AR", Text(List + "/PlayerCard(Clone)[2]/contentLanguageText"));
			Assert.False(Shown(List + "/PlayerCard(Clone)[1]/alertIcon"));
			Assert.Equal(Resources.Load<AlertIconsCollection>("AlertIcons").highAlert.color, Find(List + "/PlayerCard(Clone)[2]/alertIcon").GetComponent<Image>().color);
			Assert.False(Shown("Canvas/GroupsTab"));
		}

		[Fact]
		public void SortingTurnsTheDirectionOnEachClickAndIsKeptForTheUsersNextVisit()
		{
			Start("Card2");
			Run("scene PlayerManager", "click Canvas/actionPanel/sortingButton", "click Canvas/sortingPanel/TotalCorrectPercentage");
			Assert.Equal(new[] { "Bertta", "Anna", "Cecilia" }, Names());
			Assert.Equal("90%", Text(List + "/PlayerCard(Clone)[0]/dynamicFieldArea/dynamicFieldValue"));
			Run("click Canvas/sortingPanel/TotalCorrectPercentage");
			Assert.Equal(new[] { "Cecilia", "Anna", "Bertta" }, Names());
			Run("click Canvas/sortingPanel/LastPlayedDate");
			Assert.Equal(new[] { "Anna", "Bertta", "Cecilia" }, Names());
			Run("click Canvas/sortingPanel/LastPlayedDate", "scene PlayerSelector", "scene PlayerManager");
			Assert.Equal(new[] { "Cecilia", "Bertta", "Anna" }, Names());
		}

		[Fact]
		public void ComparisonPerFieldUsesTheCardValuesAndTheAlertCountWithinALevel()
		{
			Start("KirjaintenAanne");
			Run("scene PlayerManager");
			Transform[] cards = { Find(List + "/PlayerCard(Clone)[0]").transform, Find(List + "/PlayerCard(Clone)[1]").transform, Find(List + "/PlayerCard(Clone)[2]").transform };
			Assert.True(new PlayerManagerComparison(PlayerManagerSort.SortField.PlayerName, 1).Compare(cards[0], cards[1]) < 0);
			Assert.True(new PlayerManagerComparison(PlayerManagerSort.SortField.PlayTime, -1).Compare(cards[0], cards[1]) > 0);
			Assert.True(new PlayerManagerComparison(PlayerManagerSort.SortField.CreationDate, 1).Compare(cards[2], cards[1]) > 0);
			Assert.True(new PlayerManagerComparison(PlayerManagerSort.SortField.AlertLevel, 1).Compare(cards[2], cards[0]) > 0);
			Assert.Equal(0, new PlayerManagerComparison(PlayerManagerSort.SortField.None, 1).Compare(cards[2], cards[0]));
		}

		[Fact]
		public void SelectionModeFollowsTheSelectedCountAndTheButtonsFollowTheMode()
		{
			Start();
			Run("scene PlayerManager");
			PlayerManager manager = Find("Canvas").GetComponent<PlayerManager>();
			Assert.False(Find("Canvas/actionPanel/archiveButton").GetComponent<Button>().interactable);
			Run("click " + List + "/PlayerCard(Clone)[0]/selectionToggle", "click " + List + "/PlayerCard(Clone)[1]");
			Assert.Equal(PlayerManager.PlayerManagerMode.Selection, manager.CurrentMode);
			Assert.Equal(2, manager.CountSelectedPlayers());
			Assert.True(Find("Canvas/actionPanel/archiveButton").GetComponent<Button>().interactable);
			Run("click Canvas/actionPanel/selectAllButton");
			Assert.Equal(3, manager.CountSelectedPlayers());
			Run("click Canvas/actionPanel/selectAllButton");
			Assert.Equal(0, manager.CountSelectedPlayers());
			Assert.Equal(PlayerManager.PlayerManagerMode.Normal, manager.CurrentMode);
			Run("click " + List + "/PlayerCard(Clone)[2]/selectionToggle", "click Canvas/actionPanel/exitSelectionButton");
			Assert.Equal(0, manager.CountSelectedPlayers());
			Assert.False(Find("Canvas/actionPanel/archiveButton").GetComponent<Button>().interactable);
		}

		[Fact]
		public void ArchivingAsksFirstAndUnarchivingFromTheArchiveTabSavesTheArchivedGroup()
		{
			Start();
			Run("scene PlayerManager", "click " + List + "/PlayerCard(Clone)[0]/selectionToggle", "click Canvas/actionPanel/archiveButton",
				"click Menus/ConfirmDialog/noButton");
			Assert.Equal(3, Names().Count);
			Run("click Canvas/actionPanel/archiveButton", "click Menus/ConfirmDialog/yesButton", "wait 0.5");
			Assert.Equal(new[] { "Bertta", "Cecilia" }, Names());
			Assert.Equal(new long[] { -4, -1 }, UserHandler.Instance.CurrentUser.LoadArchivedGroup().playerIDs);

			Run("click Canvas/ArchiveTab");
			Assert.Equal(new[] { "Anna", "Daniel" }, Names());
			Run("click Canvas/archiveViewActionPanel/archiveViewActionButtons/selectAllButton(Clone)",
				"click Canvas/archiveViewActionPanel/archiveViewActionButtons/unarchiveButton", "wait 0.5", "click Canvas/PlayersTab");
			Assert.Empty(UserHandler.Instance.CurrentUser.LoadArchivedGroup().playerIDs);
			Assert.Equal(4, Names().Count);
		}

		[Fact]
		public void IDsFromTheOldArchiveFileAreMovedIntoAnEmptyArchivedGroup()
		{
			Start();
			PlayerGroup archived = UserHandler.Instance.CurrentUser.LoadArchivedGroup();
			archived.playerIDs.Clear();
			archived.SaveToFile();
			File.WriteAllLines(DataStorage.Instance.GetUserGameFile(0, "ArchivedPlayers").FullName, new[] { "-2", "x", "-2", "-3" });
			Run("scene PlayerManager");
			Assert.Equal(new[] { "Anna", "Daniel" }, Names());
			Assert.Equal(new long[] { -2, -3 }, UserHandler.Instance.CurrentUser.LoadArchivedGroup().playerIDs);
			Assert.True(PlayerManager.IsArchived(-3));
		}

		[Fact]
		public void AnExpandedCardShowsThePlayerWithTheStatisticsUpdatedFirstAndEscapeClosesIt()
		{
			Start("KirjaintenAanne");
			ProtoMiniLog log = new ProtoMiniLog { levelID = "Letters:A I O", timestamp = DateTime.UtcNow.Ticks, levelTime = 120000 };
			for (int i = 0; i < 4; i++) log.trials.Add(new ProtoMiniLogTrial { target = "A", answer = "A", answerWasCorrect = true, trialSelectableTime = 2f });
			PlayerHandler.LoadPlayer(-3).MiniLogs.SaveMiniLog(log);
			Run("scene PlayerManager", "click " + List + "/PlayerCard(Clone)[2]", "wait 0.5");
			Assert.True(Shown("ExpandedCardCanvas/ExpandedCard"));
			Assert.Equal("Cecilia", Text("ExpandedCardCanvas/ExpandedCard/nameText"));
			Assert.Equal("01.01.2022", Text("ExpandedCardCanvas/ExpandedCard/createdTimeText"));
			Assert.Equal("2m", Text(List + "/PlayerCard(Clone)[2]/levelPlayTime"));
			Assert.Equal("1/23", Text("ExpandedCardCanvas/ExpandedCard/statRows/statRowModel(Clone)[1]/value"));
			Run("key Escape");
			Assert.False(Shown("ExpandedCardCanvas"));
			Run("click " + List + "/PlayerCard(Clone)[0]/statsButton", "click ExpandedCardCanvas/ExpandedCard/CloseButton");
			Assert.False(Shown("ExpandedCardCanvas"));
		}

		[Fact]
		public void TheExitMenuSavesTheOnlineUsersPasswordSettingAndExitsToTheSelector()
		{
			Start(account: "teacher");
			Run("scene PlayerManager", "click Canvas/ExitButton", "toggle Menus/PlayerManagerExitMenu/PasswordSetting/askForPasswordToggle on",
				"click Menus/PlayerManagerExitMenu/ExitButton");
			Assert.Equal("PlayerSelector", SceneManager.GetActiveScene().name);
			Start(account: "teacher");
			Assert.True(UserHandler.Instance.CurrentUser.settings.askForPlayerManagerPassword);
			Start();
			Run("scene PlayerManager", "click Canvas/ExitButton");
			Assert.False(Shown("Menus/PlayerManagerExitMenu/PasswordSetting"));
		}

		[Fact]
		public void ThePlayerInfoMenuOpensTheCurrentPlayersCardAfterThePasswordWhereAsked()
		{
			Start("KirjaintenAanne", "teacher");
			UserHandler.Instance.CurrentUser.settings.askForPlayerManagerPassword = true;
			Run("scene PlayerSelector", "click Canvas/PlayerList/Bertta", "scene Test", "click Canvas/PlayerInfoButton",
				"click Menus/PlayerInfoSubmenu/playerCardButton", "key Return", "type Menus/TextFieldDialog/inputField wrong");
			Assert.Null(Commands.Find("ExpandedCardCanvas"));
			Assert.Equal(1f, Time.timeScale);
			Run("click Canvas/PlayerInfoButton", "click Menus/PlayerInfoSubmenu/playerCardButton", "key Return", "type Menus/TextFieldDialog/inputField secret");
			Assert.Equal("Bertta", Text("ExpandedCardCanvas/ExpandedCard/nameText"));
			Assert.Equal(0f, Time.timeScale);
			Run("key Escape");
			Assert.False(Shown("ExpandedCardCanvas"));
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
