using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuateVia.adaptation;
using QuateVia.connection;
using QuateVia.GameServerStandIn;
using QuateVia.Host;
using QuateVia.player;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>
	/// Player settings, the PIN dialog and the settings menu through the host's menus, for player Anna chosen in the player selector.
	/// </summary>
	[Collection("Engine")]
	public class SettingsTests : EngineTest
	{
		/// <summary>
		/// Menu and Pin are path prefixes joined with child names, while Settings is a whole
		/// command passed to Run as it stands.
		/// </summary>
		private const string Menu = "Menus/PlayerSettingsMenu/", Pin = "Menus/PlayerCodeDialog/", Settings = "click Menus/SettingsMenu/playerSettingsButton";

		/// <summary>Starts the edition with player Anna, chooses her and opens the settings menu.</summary>
		private void OpenSettings(string edition, bool inLevelSelector = false, string server = null)
		{
			Player anna = new Player(-1) { playerName = "Anna", localPlayerID = -1 };
			// With a server the player is registered there rather than saved locally.
			if (server != null)
			{
				Reread(edition, server);
				anna.avatarSettings = new avatar.PlayerAvatarSettings(-1, anna.gender);
				GameServer.Instance.RegisterPlayer(anna, new List<long>(), (s, p, o, n) => { });
				Commands.AwaitServers();
			}
			else if (Reread(edition) == null)
			{
				// Reached only when no player -1 is on disk yet, so settings stored by an earlier
				// call in the same test are kept by later calls.
				SaveInDefaultGroup(anna);
			}
			Run("scene PlayerSelector", "click Canvas/PlayerList/Anna");
			// With inLevelSelector false the Test scene is loaded and its
			// LevelSelectorPauseMenuButton is clicked; with true the PauseButton of the scene
			// reached by choosing the player is clicked. Both paths end on the same
			// SettingsButton.
			if (!inLevelSelector) Run("scene Test");
			Run(inLevelSelector ? "click Canvas/PauseButton" : "click Canvas/LevelSelectorPauseMenuButton", "click Menus/LevelSelectorPauseMenu/buttons/SettingsButton");
		}

		/// <summary>Starts the edition anew; Anna as read from the disk, or null.</summary>
		private Player Reread(string edition = "Card2", string server = null)
		{
			// Account is set only with a server URL; "pw" is the password the online test types
			// into the password dialog.
			StartHost(new HostOptions { Edition = edition, ServerURL = server, Account = server == null ? null : "teacher", Password = "pw" });
			return PlayerHandler.LoadPlayer(-1);
		}

		/// <summary>
		/// For "readingLevel" this finds
		/// Menus/PlayerSettingsMenu/readingLevelSettings/readingLevelDropdown.
		/// </summary>
		private static TMP_Dropdown Dropdown(string section) => Find(Menu + section + "Settings/" + section + "Dropdown").GetComponent<TMP_Dropdown>();

		/// <summary>
		/// Sprite names of picture1 to picture9 in order, so layout[2] belongs to picture3.
		/// </summary>
		private static string[] Pictures() => Enumerable.Range(1, 9).Select(i => Find(Pin + "pictures/picture" + i).GetComponent<Image>().sprite.name).ToArray();

		private static bool DoneEnabled() => Find(Pin + "doneButton").GetComponent<Button>().interactable;

		[Fact]
		public void LetterCaseAndReadingLevelFollowTheEditionAndAreSavedAsChosen()
		{
			game.GameSettings.ReadingLevelSettingsAvailable = null;
			OpenSettings("MeetFrequencies_1");
			Assert.False(Shown("Menus/SettingsMenu/playerSettingsButton"));

			OpenSettings("Card");
			// Option 1 of the letter case dropdown is expected to change the current player's
			// progress to lower case at once.
			Run(Settings, "choose " + Menu + "lettercaseSettings/lettercaseDropdown 1");
			Assert.Equal(ItemCase.Lower, PlayerHandler.CurrentPlayer.progress.GetLetterCase());
			Assert.False(Shown(Menu + "readingLevelSettings"));

			OpenSettings("KirjaintenAanne", true);
			Run(Settings);
			Assert.False(Shown(Menu + "lettercaseSettings"));
			Assert.Equal(5, Dropdown("readingLevel").options.Count);
			// Choosing option 3 rebuilds the level selector's list, and its second entry then
			// comes from AuditoryDuration levels.
			Run("choose " + Menu + "readingLevelSettings/readingLevelDropdown 3");
			Assert.StartsWith("AuditoryDuration:", Get<levelselector.LevelSelector>("LevelSelector").nextPlayLevels[1].levelID);
			PlayerHandler.CurrentPlayer.LoadLocalPlayerProgress();
			Assert.Equal(ReadingLevelSetting.AuditoryDuration, PlayerHandler.CurrentPlayer.progress.GetReadingLevelSetting());
			// The letter case chosen under Card is still lower after this edition's progress is
			// reloaded.
			Assert.Equal(ItemCase.Lower, PlayerHandler.CurrentPlayer.progress.GetLetterCase());
		}

		[Fact]
		public void TheContentLanguageIsSavedShownOnTheManagersCardsAndReadOnlyInALevelSelector()
		{
			const string Card = "Canvas/PlayersScroll/PlayersList/PlayerCard(Clone)", Expanded = "ExpandedCardCanvas/ExpandedCard/";
			OpenSettings("MorningCircle");
			// The two Escapes close the open menus, and the expanded card in the player manager
			// then opens the same settings menu.
			Run("key Escape", "key Escape", "scene PlayerManager", "click " + Card, "click " + Expanded + "settingsButton");
			Assert.Equal(7, Dropdown("immigrantLang").options.Count);
			Run("choose " + Menu + "immigrantLangSettings/immigrantLangDropdown 5");
			Assert.Equal("so", Text(Card + "/contentLanguageText"));
			Assert.Equal("so", Text(Expanded + "contentLanguageText"));
			// Reread starts the host anew, so the language is read back from disk both on the
			// player and under the overview key immigrantContentLang.
			Player read = Reread("MorningCircle");
			read.LoadLocalProgressOverview(false);
			Assert.Equal("so", read.ImmigrantContentLanguage);
			Assert.Equal("so", read.progressOverview.GetString("immigrantContentLang", null));
			OpenSettings("MorningCircle", true);
			Run(Settings);
			Assert.Equal(5, Dropdown("immigrantLang").value);
			Assert.False(Dropdown("immigrantLang").interactable);
		}

		[Fact]
		public void ThePinDialogTakesAnEmptyOrFullCodeAndSavesItUnlessEmbedded()
		{
			OpenSettings("Card2");
			Run(Settings, "click " + Menu + "pinButton");
			string[] layout = Pictures();
			Assert.True(DoneEnabled());
			// Picture3, key 1 and keypad 4 fill three of the four slots, so Done is off for a
			// partial code.
			Run("click " + Pin + "pictures/picture3", "key Alpha1", "key Keypad4");
			Assert.False(DoneEnabled());
			Assert.Equal("hiddenIcon", Find(Pin + "slots/slot1/image").GetComponent<Image>().sprite.name);
			Run("toggle " + Pin + "showCodeToggle on");
			Assert.Equal(layout[2], Find(Pin + "slots/slot1/image").GetComponent<Image>().sprite.name);
			// Backspace drops the third entry. After slot1 is overwritten with 9, input goes on at
			// the first empty slot, so 2 and 5 give 9, 1, 2, 5 and the saved code "0_9125".
			Run("key Backspace", "click " + Pin + "slots/slot1", "key Alpha9", "key Alpha2");
			Assert.Equal("9", Text(Pin + "slots/slot1/text"));
			Run("key Alpha5");
			Assert.True(DoneEnabled());
			Run("key Return");
			Assert.Equal("0_9125", PlayerHandler.CurrentPlayer.passCode);

			// Cancel keeps the code; a partial code cancelled leaves no trace; an empty code clears it.
			Run("click " + Menu + "pinButton", "key Alpha1", "click " + Pin + "CancelButton", "click " + Menu + "pinButton");
			// After Cancel the dialog reopens with the same picture layout, an empty code and Done
			// enabled, while the saved code stays.
			Assert.Equal(layout, Pictures());
			Assert.True(DoneEnabled());
			Assert.Equal("0_9125", PlayerHandler.CurrentPlayer.passCode);
			Run("key Alpha1", "click " + Pin + "ClearButton", "click " + Pin + "doneButton");
			Assert.Null(Reread().passCode);

			// Embedded into a scene: no exit button, and the PIN is set on the player object only.
			OpenSettings("Card2");
			// In the embedded scene Return sets the code on the player object only; the next
			// Reread shows the disk still has none.
			Run("scene PlayerSettingsEmbedded", "click Canvas/PlayerSettingsMenu/pinButton", "key Alpha1", "key Alpha2", "key Alpha3", "key Alpha4", "key Return");
			Assert.False(Shown("Canvas/PlayerSettingsMenu/exitButton"));
			Assert.Equal("0_1234", PlayerHandler.CurrentPlayer.passCode);
			Assert.Null(Reread().passCode);
		}

		[Fact]
		public void AnOnlineUsersPinNeedsThePasswordAndIsPutBackWhenTheServerRefuses()
		{
			using (StandInServer server = StandInServer.Start(0))
			{
				OpenSettings("Quatevia_KISU_Demo", false, "http://127.0.0.1:" + server.Port + "/");
				const string Ok = "click Menus/TextFieldDialog/okButton";
				Run(Settings, "click " + Menu + "pinButton", "type Menus/TextFieldDialog/inputField wrong", Ok);
				// A wrong password leaves the PIN dialog closed.
				Assert.False(Shown(Pin));
				string[] pin = { "click " + Menu + "pinButton", "type Menus/TextFieldDialog/inputField pw", Ok, "key Alpha1", "key Alpha2", "key Alpha3", "key Alpha4", "key Return" };
				Run(pin);
				Assert.Equal("0_1234", PlayerHandler.CurrentPlayer.passCode);

				// After this group change on the server, the next PIN save is refused.
				GameServer.Instance.AddRemovePlayersToGroup(new List<Player> { PlayerHandler.CurrentPlayer }, -1, (s, g) => { }, false);
				// The first six commands reopen the dialog and enter 1, 2 and 3; key 5 and Return
				// then try to save 1235, so the error dialog shows and the code returns to
				// "0_1234".
				Run(pin.Take(6).Concat(new[] { "key Alpha5", "key Return" }).ToArray());
				Commands.AwaitServers();
				Assert.True(Shown("Menus/ErrorDialog"));
				Assert.Equal("0_1234", PlayerHandler.CurrentPlayer.passCode);
				GameServer.Instance?.ShutDownAndWaitToFinish();
			}
		}
	}
}
