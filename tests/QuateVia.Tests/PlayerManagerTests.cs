/*
 * Drives the PlayerManager scene and its dialogs through the engine host. Start seeds a new data
 * folder with four players, and online it also registers them with the StandInServer. Short string
 * constants build the hierarchy paths for Run, Shown and Text. Later Start calls in a test find
 * the folder and reuse the saved players, groups and settings. Only the last test creates a
 * server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QuateVia.avatar;
using QuateVia.connection;
using QuateVia.files;
using QuateVia.GameServerStandIn;
using QuateVia.Host;
using QuateVia.player;
using QuateVia.player.alerts;
using QuateVia.Protobuf.Logging;
using QuateVia.user;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using F = PlayerManagerSort.SortField;

namespace QuateVia.Tests
{
	/// <summary>The player manager and its dialogs through the host's PlayerManager scene, local and online, and their rules.</summary>
	[Collection("Engine")]
	public class PlayerManagerTests : EngineTest
	{
		/// <summary>
		/// Null except in the online test; Start uses its port for ServerURL and Dispose shuts it
		/// down.
		/// </summary>
		private StandInServer server;
		/// <summary>
		/// L is the player list, C and G the player and group card clones addressed as [n], A the
		/// action panel, Y a click on the confirm dialog's yes button, S the share dialog and X the
		/// expanded card.
		/// </summary>
		private const string L = "Canvas/PlayersScroll/PlayersList/", C = L + "PlayerCard(Clone)", G = L + "GroupCard(Clone)", A = "Canvas/actionPanel/",
			Y = "click Menus/ConfirmDialog/yesButton", S = "Menus/ShareDialog/", X = "ExpandedCardCanvas/ExpandedCard/";

		public override void Dispose()
		{
			// Pending player data is saved first, then the game server shuts down and waits, then
			// the server is disposed; the null checks cover offline tests.
			PlayerDataSaver.Instance.SaveToDisk();
			GameServer.Instance?.ShutDownAndWaitToFinish();
			server?.Dispose();
			base.Dispose();
		}

		/// <summary>The first start makes Anna, Bertta, Cecilia and the archived Daniel (on the server, online).</summary>
		private void Start(string edition = "MeetFrequencies_1", string account = null)
		{
			// Checked before StartHost so that later starts in the same test skip the seeding.
			bool first = !Directory.Exists(dataFolder);
			StartHost(new HostOptions { Edition = edition, Account = account, Password = "secret", ServerURL = server != null ? "http://127.0.0.1:" + server.Port + "/" : null });
			if (!first) return;
			PlayerGroup all = UserHandler.Instance.CurrentUser.LoadDefaultGroup(), archived = UserHandler.Instance.CurrentUser.LoadArchivedGroup();
			for (int i = 0; i < 4; i++)
			{
				// Offline the ids are -1 to -4. Online the RegisterPlayer callback replaces the id
				// with the server's, and the loop steps the host up to 2000 times at 1 ms until it
				// is non-negative.
				long id = -1 - i;
				if (server != null)
				{
					GameServer.Instance.RegisterPlayer(new Player(id) { avatarSettings = new PlayerAvatarSettings(id, 0) }, new List<long>(), (s, p, o, n) => id = n);
					for (int k = 0; k < 2000 && id < 0; k++) { Thread.Sleep(1); EngineHost.Step(); }
				}
				Player player = new Player(id) { playerName = "Anna Bertta Cecilia Daniel".Split()[i], isShared = i == 1, createdTimeStamp = new DateTime(2020 + i, 1, 1, 12, 0, 0) };
				PlayerHandler.SavePlayerToDisk(player);
				player.LoadLocalProgressOverview();
				ProgressOverview overview = player.progressOverview;
				// Play time in milliseconds: 5400000 is the 1h 30m shown for index 1, and 600000
				// is 10 min.
				overview.totalLevelTime = new long[] { 600000, 5400000, 60000, 0 }[i];
				overview.totalCorrectPercentage = new[] { 0.5f, 0.9f, 0.2f, 0f }[i];
				// Each index was played one day earlier than the one before, so index 0 is the
				// most recent.
				overview.lastPlayedTimeStamp = new DateTime(2025, 5, 10 - i, 12, 0, 0, DateTimeKind.Utc);
				if (i == 2) overview.SetString("immigrantContentLang", "AR");
				// Even indexes get a lowReadingLevel alert, medium for 0 and high for 2; index 1
				// has none, so its alert icon is hidden.
				if (i % 2 == 0) player.Alerts.SetAlert("lowReadingLevel", new Alert { AlertLevel = i == 0 ? PlayerAlertLevel.MediumAlert : PlayerAlertLevel.HighAlert });
				player.UpdateProgressOverview();
				all.playerIDs.Add(id);
				// All four join the default group, and index 3 also joins the archived group,
				// which keeps it off the active cards.
				if (i == 3) archived.playerIDs.Add(id);
			}
			all.SaveToFile();
			archived.SaveToFile();
			UserHandler.Instance.CurrentUser.CurrentGroup = all;
		}

		private static string T(int card) => "click " + C + "[" + card + "]/selectionToggle";

		private static bool Interactable(string path) => Find(path).GetComponent<Selectable>().interactable;

		/// <summary>
		/// Reads names in hierarchy order, which is the order the cards are shown in after a sort.
		/// </summary>
		private static List<string> Names()
		{
			List<PlayerManagerElement> cards = new List<PlayerManagerElement>();
			Find(L).transform.GetComponentsInChildren(cards);
			return cards.ConvertAll(c => c.playerName);
		}

		[Fact]
		public void CardsShowTheActivePlayersAndSortByAFieldTurningOnEachClickKeptForTheNextVisit()
		{
			Start("Card2");
			Run("scene PlayerManager");
			// Only the three unarchived players get cards.
			Assert.Equal(new[] { "Anna", "Bertta", "Cecilia" }, Names());
			Assert.Equal("1h 30m 09.05.2025", Text(C + "[1]/levelPlayTime") + " " + Text(C + "[1]/lastPlayedTime"));
			Assert.True(Shown(C + "[1]/sharedIcon") && !Shown(C + "[0]/sharedIcon") && !Shown(C + "[1]/alertIcon") && Shown(C + "[1]/progressBar"));
			Assert.Equal("AR", Text(C + "[2]/contentLanguageText"));
			Assert.Equal(Resources.Load<AlertIconsCollection>("AlertIcons").highAlert.color, Find(C + "[2]/alertIcon").GetComponent<Image>().color);
			Assert.False(Shown("Canvas/GroupsTab"));

			// A field's first click sorts it descending (90%, 50%, 20%) and the next click
			// ascending. The last field and direction are kept, so the last-played order is still
			// ascending after leaving and coming back.
			Run("click " + A + "sortingButton", "click Canvas/sortingPanel/TotalCorrectPercentage");
			Assert.Equal(new[] { "Bertta", "Anna", "Cecilia" }, Names());
			Assert.Equal("90%", Text(C + "[0]/dynamicFieldArea/dynamicFieldValue"));
			Run("click Canvas/sortingPanel/TotalCorrectPercentage");
			Assert.Equal(new[] { "Cecilia", "Anna", "Bertta" }, Names());
			Run("click Canvas/sortingPanel/LastPlayedDate", "click Canvas/sortingPanel/LastPlayedDate", "scene PlayerSelector", "scene PlayerManager");
			Assert.Equal(new[] { "Cecilia", "Bertta", "Anna" }, Names());

			// Cards are in ascending last-played order here, so indexes 0 to 2 hold the players
			// seeded as 2, 1, 0. For example, 10 min against 1h 30m with direction -1 compares
			// positive, and field None compares equal.
			Func<F, int, int, int, int> compare = (field, direction, a, b) =>
				new PlayerManagerComparison(field, direction).Compare(Find(C + "[" + a + "]").transform, Find(C + "[" + b + "]").transform);
			Assert.True(compare(F.PlayTime, -1, 2, 1) > 0 && compare(F.CreationDate, 1, 0, 1) > 0);
			Assert.True(compare(F.AlertLevel, 1, 0, 2) > 0 && compare(F.None, 1, 0, 2) == 0);
		}

		[Fact]
		public void SelectionAndItsButtonsFollowTheCountArchivingAsksFirstHidesFromTheSelectorAndTheArchiveTabUndoesIt()
		{
			Start();
			Run("scene PlayerManager");
			PlayerManager manager = Find("Canvas").GetComponent<PlayerManager>();
			Assert.False(Interactable(A + "archiveButton"));
			// Once a toggle has started selection, clicking another card's body selects it too.
			Run(T(0), "click " + C + "[1]");
			Assert.Equal(2, manager.CountSelectedPlayers());
			Assert.True(Interactable(A + "archiveButton"));
			Run("click " + A + "selectAllButton");
			Assert.Equal(3, manager.CountSelectedPlayers());
			// A second select-all click leaves selection and returns the manager to Normal mode.
			Run("click " + A + "selectAllButton");
			Assert.Equal(PlayerManager.PlayerManagerMode.Normal, manager.CurrentMode);
			Run(T(2), "click " + A + "exitSelectionButton");
			Assert.Equal(0, manager.CountSelectedPlayers());

			// No on the confirm dialog leaves the player active, and yes archives it. The 0.5 s
			// wait lets the card fade out before the list is read.
			Run(T(0), "click " + A + "archiveButton", "click Menus/ConfirmDialog/noButton",
				"click " + A + "archiveButton", Y, "wait 0.5");
			Assert.Equal(new[] { "Bertta", "Cecilia" }, Names());
			// The new id is added after the seeded -4.
			Assert.Equal(new long[] { -4, -1 }, UserHandler.Instance.CurrentUser.LoadArchivedGroup().playerIDs);
			Run("scene PlayerSelector");
			// The player selector omits every archived player.
			Assert.Equal(new[] { false, true, false }, new[] { "Anna", "Bertta", "Daniel" }.Select(n => Commands.Find("Canvas/PlayerList/" + n) != null));
			Run("scene PlayerManager", "click Canvas/ArchiveTab");
			Assert.Equal(new[] { "Anna", "Daniel" }, Names());
			const string V = "click Canvas/archiveViewActionPanel/archiveViewActionButtons/";
			// Unarchiving all empties the archived group and brings all four cards back.
			Run(V + "selectAllButton(Clone)", V + "unarchiveButton", "wait 0.5", "click Canvas/PlayersTab");
			Assert.Empty(UserHandler.Instance.CurrentUser.LoadArchivedGroup().playerIDs);
			Assert.Equal(4, Names().Count);
			Run("scene PlayerSelector");
			Assert.NotNull(Commands.Find("Canvas/PlayerList/Anna"));

			// The old archive file fills an empty archived group.
			File.WriteAllLines(DataStorage.Instance.GetUserGameFile(0, "ArchivedPlayers").FullName, new[] { "-2", "x", "-2", "-3" });
			Run("scene PlayerSelector", "scene PlayerManager");
			Assert.Equal(new[] { "Anna", "Daniel" }, Names());
			// The repeated id and the unparsable line are dropped, leaving -2 and -3 in file
			// order.
			Assert.Equal(new long[] { -2, -3 }, UserHandler.Instance.CurrentUser.LoadArchivedGroup().playerIDs);

			// Another tab opened while the archived card fades out: archiving still works after.
			Run(T(0), "click " + A + "archiveButton", Y, "click Canvas/ArchiveTab", "wait 0.5", V + "selectAllButton(Clone)", V + "unarchiveButton", "wait 0.5");
			Assert.Empty(UserHandler.Instance.CurrentUser.LoadArchivedGroup().playerIDs);
		}

		[Fact]
		public void AnExpandedCardShowsThePlayerWithStatisticsUpdatedFirstAndEscapeClosesIt()
		{
			Start("KirjaintenAanne");
			ProtoMiniLogTrial a = new ProtoMiniLogTrial { target = "A", answer = "A", answerWasCorrect = true, trialSelectableTime = 2f };
			// The mini log is saved for player -3 before the card opens, so the card's statistics
			// must be updated with it.
			PlayerHandler.LoadPlayer(-3).MiniLogs.SaveMiniLog(new ProtoMiniLog { levelID = "Letters:A I O", timestamp = DateTime.UtcNow.Ticks, levelTime = 1, trials = { a, a, a, a } });
			Run("scene PlayerManager", "click " + C + "[2]", "wait 0.5");
			Assert.Equal("Cecilia", Text(X + "nameText"));
			Assert.Equal("1/23", Text(X + "statRows/statRowModel(Clone)[1]/value"));
			// Escape closes the card, and so does its close button when it was opened through the
			// stats button.
			Run("key Escape");
			Assert.False(Shown("ExpandedCardCanvas"));
			Run("click " + C + "[0]/statsButton", "click " + X + "CloseButton");
			Assert.False(Shown("ExpandedCardCanvas"));
		}

		[Fact]
		public void TheExitMenuSavesAnOnlineUsersPasswordSettingAndExitsToTheSelector()
		{
			Start(account: "teacher");
			// The online account's password toggle is saved to the user's settings, read back on
			// the next start, and hidden for the offline start after that.
			Run("scene PlayerManager", "click Canvas/ExitButton", "toggle Menus/PlayerManagerExitMenu/PasswordSetting/askForPasswordToggle on",
				"click Menus/PlayerManagerExitMenu/ExitButton");
			Assert.True(Shown("Canvas/PlayerList"));
			Start(account: "teacher");
			Assert.True(UserHandler.Instance.CurrentUser.settings.askForPlayerManagerPassword);
			Start();
			Run("scene PlayerManager", "click Canvas/ExitButton");
			Assert.False(Shown("Menus/PlayerManagerExitMenu/PasswordSetting"));
		}

		[Fact]
		public void ThePlayerInfoMenuOpensTheCurrentPlayersCardAfterThePasswordCheck()
		{
			Start("KirjaintenAanne", "teacher");
			UserHandler.Instance.CurrentUser.settings.askForPlayerManagerPassword = true;
			const string O = "click Menus/PlayerInfoSubmenu/playerCardButton", P = "type Menus/TextFieldDialog/inputField ";
			// The password goes through the text field dialog. A wrong one opens no card and
			// leaves time running, and the right one opens the selected player's card and pauses.
			Run("scene PlayerSelector", "click Canvas/PlayerList/Bertta", "scene Test", "click Canvas/PlayerInfoButton", O, "key Return", P + "wrong");
			Assert.Null(Commands.Find("ExpandedCardCanvas"));
			Assert.Equal(1f, Time.timeScale);
			Run("click Canvas/PlayerInfoButton", O, "key Return", P + "secret");
			Assert.Equal("Bertta", Text(X + "nameText"));
			Assert.Equal(0f, Time.timeScale);
			Run("key Escape");
			Assert.Equal(1f, Time.timeScale);
			// Another player chosen since: the card, unloaded with the scene, shows them.
			Run("scene PlayerSelector", "click Canvas/PlayerList/Cecilia", "scene Test", "click Canvas/PlayerInfoButton", O, "key Return", P + "secret");
			Assert.Equal("Cecilia", Text(X + "nameText"));
		}

		[Fact]
		public void OnlineGroupsAreMadeAssignedSharedAndDeletedPlayersSharedAndArchivedAndErrorsReported()
		{
			// Port 0 lets the system pick a free port, which Start reads back from server.Port.
			server = StandInServer.Start(0);
			Start("MeetFrequencies_1", "teacher");
			const string N = "Menus/NewPlayerGroupDialog/", K = "click Canvas/groupActionPanel/", D = "Menus/PlayerGroupAssignDialog/", E = D + "groupsListContents/groupItemModel(Clone)";
			Run("scene PlayerManager", "click Canvas/GroupsTab");
			foreach (string name in new[] { "Class 5", "Class 6" })
				Run(K + "newPlayerGroupButton", "type " + N + "nameField " + name, "click " + N + "createButton");
			// The dropdown lists the all-players entry followed by both new groups.
			Assert.Equal(new[] { "Class 5", "Class 6" }, Names());
			TMP_Dropdown dropdown = Find("Canvas/PlayerGroupList/groupsDropdown").GetComponent<TMP_Dropdown>();
			Assert.Equal("All players Class 5 Class 6", string.Join(" ", dropdown.options.ConvertAll(o => o.text)));

			Run("click Canvas/PlayersTab", T(0), T(1), "click " + A + "sharePlayersButton",
				"type " + S + "emailField nobody", "click " + S + "shareButton");
			// An invalid address is rejected in the dialog; a valid one gets a share code of eight
			// hexadecimal digits.
			Assert.Equal("The e-mail address is not valid.", Text(S + "resultText"));
			Run("type " + S + "emailField other@example.com", "click " + S + "shareButton");
			Assert.Matches("code [0-9A-F]{8}", Text(S + "resultText"));
			Run("click " + S + "BackButton", "click " + A + "groupSelectorButton", "click " + E + "[0]/toggle", "click " + D + "assignGroupsButton",
				T(0), T(2), "click " + A + "groupSelectorButton");
			// Class 5 went to indexes 0 and 1. Of the next pair, 0 and 2, only 0 is in it, so its
			// toggle shows mixed; assigning Class 6 with Class 5 left mixed leaves Class 5
			// unchanged.
			Assert.True(Shown(E + "[0]/toggle/mixedCheckmark"));
			Run("click " + E + "[1]/toggle", "click " + D + "assignGroupsButton");
			List<PlayerGroup> groups = UserHandler.Instance.CurrentUser.GetAllPlayerGroups();
			// Server ids follow registration order, 1 to 3 for indexes 0 to 2. The two new groups
			// come after two earlier entries from GetAllPlayerGroups.
			Assert.Equal(new long[] { 1, 2 }, groups[2].playerIDs);
			Assert.Equal(new long[] { 1, 3 }, groups[3].playerIDs);

			Run("click Canvas/GroupsTab", "click " + G + "[1]/selectionToggle", K + "sharePlayerGroupButton",
				"type " + S + "emailField other@example.com", "click " + S + "shareButton");
			// Groups use the same share dialog under a group title; removing one asks first, then
			// drops it from the list and the dropdown.
			Assert.Equal("Share the selected groups", Text(S + "title"));
			Assert.StartsWith("Shared.", Text(S + "resultText"));
			Run("click " + S + "BackButton", K + "removePlayerGroupButton", Y);
			Assert.Equal(new[] { "Class 5" }, Names());
			Assert.Equal(2, dropdown.options.Count);

			Run("click Canvas/PlayersTab", T(0), "click " + A + "archiveButton", Y, "wait 0.5");
			// Archiving online must log no error that mentions archiving.
			Assert.DoesNotContain(EngineHost.Errors, e => e.Contains("archived"));
			server.Dispose();
			// With the server gone, the group update fails and the error dialog reports it.
			Run(T(0), "click " + A + "groupSelectorButton", "click " + E + "[0]/toggle", "click " + D + "assignGroupsButton");
			Assert.Equal("The groups could not be updated.", Text("Menus/ErrorDialog/message"));
		}
	}
}
