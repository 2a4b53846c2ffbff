/*
 * Scripted checks of the player selector and the player data behind it: each test starts a host,
 * builds users, players and groups with MakeUserData, then feeds command strings to Run and checks
 * scene objects or loaded data. Calling Start a second time within a test begins a new run, so the
 * assertions after it check what was saved to file and read back. MakeUserData reads the current
 * user, so it must follow Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.adaptation;
using QuateVia.Host;
using QuateVia.player;
using QuateVia.playerselector;
using QuateVia.Protobuf.User;
using QuateVia.user;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>
	/// The player selector through the host's PlayerSelector scene, with users, players and groups
	/// made by the game's own classes, and the rules they rest on.
	/// </summary>
	[Collection("Engine")]
	public class UserPlayerTests : EngineTest
	{
		/// <summary>
		/// Account null starts without a signed-in account. The password is the one the player
		/// manager test types to get in.
		/// </summary>
		private void Start(string account = null)
		{
			StartHost(new HostOptions { Edition = "KirjaintenAanne", Account = account, Password = "secret" });
		}

		/// <summary>Players Anna, Antti and Bertta in the default group; group 5 holds Bertta, and
		/// the user has rights to the default, archived, 5 and 6 groups.</summary>
		private static User MakeUserData()
		{
			// Reads the user the host just started with, so this needs a prior Start.
			User user = UserHandler.Instance.CurrentUser;
			SaveInDefaultGroup(new Player(-1) { playerName = "Anna" }, new Player(-2) { playerName = "Antti" }, new Player(-3) { playerName = "Bertta" });
			PlayerGroup five = new PlayerGroup(5, "Class 5");
			five.playerIDs.Add(-3);
			five.SaveToFile();
			new PlayerGroup(6, "Class 6").SaveToFile();
			// Rights to -1 and -2 cover the default and archived groups. Group 7, made later in
			// one test, gets no rights and so does not load.
			foreach (long id in new long[] { -1, -2, 5, 6 })
				user.playerGroupRights.Add(new ProtoPlayerGroupRights { userID = user.UserID, groupID = id, rightsType = 1 });
			user.settings.askForPlayerManagerPassword = true;
			// Saved so that a later Start in the same test reads the rights and the password
			// setting back.
			UserHandler.Instance.SaveToFile();
			return user;
		}

		/// <summary>
		/// Returns the names of the list's active children in child order, so it relies on each
		/// entry object being named after its player.
		/// </summary>
		private static List<string> ListedPlayers()
		{
			List<string> names = new List<string>();
			Transform list = Find("Canvas/PlayerList").transform;
			for (int i = 0; i < list.childCount; i++)
				if (list.GetChild(i).gameObject.activeSelf) names.Add(list.GetChild(i).name);
			return names;
		}

		[Fact]
		public void TheSearchCleansTheTermShowsTheMatchesAndShakesTheFieldWithoutAny()
		{
			Start();
			MakeUserData();
			Run("scene PlayerSelector", "type Canvas/PlayerSearchField/inputField  a!n");
			// The typed term comes back as "an", so the "!" is removed from the field's text.
			Assert.Equal("an", Find("Canvas/PlayerSearchField/inputField").GetComponent<TMP_InputField>().text);
			Run("type Canvas/PlayerSearchField/inputField an");
			Assert.Equal(new[] { "Anna", "Antti" }, ListedPlayers());
			// ANN matches only Anna, so the match count is 1 and letter case is ignored.
			Assert.Equal(1, Find("PlayerSelector").GetComponent<PlayerSelector>().UpdateSearchTerm("ANN", true));
			Assert.False(Shown("Canvas/PlayerSearchField/exclamation"));

			// No name contains "zz", so the list empties and the field shows its exclamation mark
			// and shakes.
			Run("type Canvas/PlayerSearchField/inputField zz");
			Assert.Empty(ListedPlayers());
			Assert.True(Shown("Canvas/PlayerSearchField/exclamation"));
			Assert.True(Find("Canvas/PlayerSearchField/inputField").GetComponent<Shake>().enabled);

			// Only Bertta contains "b", so she is the one clicked, and choosing her also loads her
			// progress.
			Run("type Canvas/PlayerSearchField/inputField b", "click Canvas/PlayerList/Bertta");
			Assert.Equal("Bertta", PlayerHandler.CurrentPlayer.playerName);
			Assert.NotNull(PlayerHandler.CurrentPlayer.progress);
		}

		[Fact]
		public void TheGroupChoiceIsSavedWithTheUserAndListsThatGroupsPlayersInTheNextRun()
		{
			Start("teacher");
			MakeUserData();
			Run("scene PlayerSelector");
			TMP_Dropdown dropdown = Find("Canvas/PlayerGroupList/groupsDropdown").GetComponent<TMP_Dropdown>();
			// The default group is listed as "All players", followed by groups 5 and 6. The
			// archived group is not an option.
			Assert.Equal(new[] { "All players", "Class 5", "Class 6" }, dropdown.options.ConvertAll(o => o.text));
			Assert.Equal(0, dropdown.value);
			// Index 1 is "Class 5", whose only player is Bertta.
			Run("choose Canvas/PlayerGroupList/groupsDropdown 1");
			Assert.Equal(new[] { "Bertta" }, ListedPlayers());

			// A new run with the same account must restore group 5, both as the current group and
			// as dropdown index 1.
			Start("teacher");
			Assert.Equal(5, UserHandler.Instance.CurrentUser.CurrentGroup.groupID);
			Assert.Equal(new[] { "Bertta" }, ListedPlayers());
			Assert.Equal(1, Find("Canvas/PlayerGroupList/groupsDropdown").GetComponent<TMP_Dropdown>().value);
		}

		[Fact]
		public void ThePlayerManagerAsksASignedInUserForThePasswordAndTheNewPlayerButtonOpensPlayerCreation()
		{
			Start("teacher");
			MakeUserData();
			Assert.False(UserHandler.Instance.CurrentUser.isLocal);
			Assert.Equal("teacher", UserHandler.Instance.CurrentUser.UserName);
			Run("scene PlayerSelector");
			Assert.True(Find("Canvas/PlayerManagerButton").GetComponent<Button>().interactable);
			// A wrong password is entered twice, and the scene stays PlayerSelector.
			Run("click Canvas/PlayerManagerButton", "type Menus/TextFieldDialog/inputField wrong", "key Return", "type Menus/TextFieldDialog/inputField wrong");
			Assert.Equal("PlayerSelector", SceneManager.GetActiveScene().name);
			Run("click Canvas/PlayerManagerButton", "key Return", "type Menus/TextFieldDialog/inputField secret");
			Assert.Equal("PlayerManager", SceneManager.GetActiveScene().name);

			// Without an account, the button opens the manager with no password dialog, even
			// though askForPlayerManagerPassword is true.
			Start();
			Run("click Canvas/PlayerManagerButton");
			Assert.Equal("PlayerManager", SceneManager.GetActiveScene().name);
			Run("scene PlayerSelector", "click Canvas/NewPlayerButton");
			Assert.Equal("LootBoxScreen", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void PlayersProgressAndOverviewsWrittenInOneRunAreReadBackInTheNext()
		{
			Start();
			MakeUserData();
			Player anna = PlayerHandler.LoadPlayer(-1);
			anna.passCode = "1234";
			anna.LoadLocalPlayerProgress();
			anna.progress.SetSetting(ProgressID.letterCase, ItemCase.Upper);
			anna.progress.SetSetting(ProgressID.FreestyleFormingProgress, new Dictionary<string, HashSet<string>> { { "talo", new HashSet<string> { "ta", "lo" } } });
			anna.progress.AddRangeToList(ProgressID.levelQueue, new[] { "Demo:1" });
			anna.LoadLocalProgressOverview();
			anna.progressOverview.totalPlayTime = 5000;
			anna.Alerts.SetAlert("lowReadingLevel", new QuateVia.player.alerts.DetailedAlert { AdditionalInfo = "52 %" });
			anna.SaveLocalData();
			anna.UpdateProgressOverview();

			Start();
			Player read = PlayerHandler.LoadPlayer(-1);
			// A different instance shows that the values below come from the saved files, not from
			// the object held in memory.
			Assert.NotSame(anna, read);
			Assert.Equal("1234", read.passCode);
			read.LoadLocalPlayerProgress();
			Assert.Equal(ItemCase.Upper, read.progress.GetLetterCase());
			// Wrapping the set in a SortedSet fixes the order, so the comparison does not depend
			// on HashSet ordering.
			Assert.Equal(new[] { "lo", "ta" }, new SortedSet<string>(read.progress.GetSetting<Dictionary<string, HashSet<string>>>(ProgressID.FreestyleFormingProgress, null)["talo"]));
			Assert.Equal(new List<string> { "Demo:1" }, read.progress.GetSetting<List<string>>(ProgressID.levelQueue, null));
			read.LoadLocalProgressOverview();
			Assert.Equal(5000, read.progressOverview.totalPlayTime);
			Assert.Equal("52 %", ((QuateVia.player.alerts.DetailedAlert)read.Alerts.GetAlert("lowReadingLevel")).AdditionalInfo);
			// All three players made by MakeUserData are still in the default group after the
			// restart.
			Assert.Equal(3, UserHandler.Instance.CurrentUser.LoadDefaultGroup().count);
		}

		[Fact]
		public void TheTimeAChosenPlayerPlaysIsShownOnTheExpandedCardAndKeptForTheNextRun()
		{
			Start();
			MakeUserData();
			// Anna is chosen and plays through the wait, then the selector scene is loaded again
			// before the restart.
			Run("scene PlayerSelector", "click Canvas/PlayerList/Anna", "wait 100", "scene PlayerSelector");
			Start();
			// The card is clicked in the next run's manager, with a short wait before its play
			// time text is read.
			Run("scene PlayerManager", "click Canvas/PlayersScroll/PlayersList/PlayerCard(Clone)", "wait 0.5");
			Assert.Equal("2m", Text("ExpandedCardCanvas/ExpandedCard/playTimeText"));
		}

		[Fact]
		public void GroupRightsCoverTheDefaultAndArchivedGroupsAndOnlyTheGroupsGranted()
		{
			Start();
			User user = MakeUserData();
			new PlayerGroup(7, "Not granted").SaveToFile();
			Assert.Null(user.LoadPlayerGroup(7));
			Assert.Equal("Class 5", user.LoadPlayerGroup(5).groupName);
			Assert.True(user.LoadPlayerGroup(-2).isArchived);
			// Groups come back in the order -1, -2, 5, 6. The ungranted group 7 is left out.
			Assert.Equal(new long[] { -1, -2, 5, 6 }, user.GetAllPlayerGroups().ConvertAll(g => g.groupID));

			// The server's list keeps the group's local players that it does not know.
			Dictionary<long, Player> players = new Dictionary<long, Player> { { 12, new Player(12) } };
			// Player 12 stands for the server's list, and the call adds to it by reference the
			// default group's local players -1, -2 and -3.
			user.LoadDefaultGroup().GetUnregisteredPlayers(ref players);
			PlayerGroup group = new PlayerGroup(-1, "All players");
			group.SetPlayers(players);
			// SetPlayers keeps every player from the merged dictionary. The SortedSet orders the
			// IDs for comparison.
			Assert.Equal(new long[] { -3, -2, -1, 12 }, new SortedSet<long>(group.playerIDs));
		}

		[Fact]
		public void NameCleaningKeepsLettersDigitsHyphensAndApostrophesAndSingleInnerSpaces()
		{
			// Leading spaces go, the "!" is dropped, and each run of spaces or tabs becomes one
			// space, which leaves a single trailing space.
			Assert.Equal("Anna-Liisa O'Neil 2 ", Player.CleanPlayerName("  Anna-Liisa\t O'Neil!  2  "));
			// Null input yields an empty string rather than an exception.
			Assert.Equal("", Player.CleanPlayerName(null));
		}
	}
}
