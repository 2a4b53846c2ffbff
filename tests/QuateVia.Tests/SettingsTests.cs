using System;
using System.IO;
using System.Linq;
using QuateVia.adaptation;
using QuateVia.Host;
using QuateVia.player;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static QuateVia.Tests.HostJobTests;

namespace QuateVia.Tests
{
	/// <summary>
	/// The jobs of issue 10 through the host: the pause menu's settings button, the settings and
	/// player settings menus and the PIN dialog, for player Anna chosen in the player selector.
	/// </summary>
	[Collection("Engine")]
	public class SettingsTests : IDisposable
	{
		private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "QuateVia10_" + Guid.NewGuid().ToString("N"));
		private const string Menu = "Menus/PlayerSettingsMenu/", Pin = "Menus/PlayerCodeDialog/";

		public void Dispose()
		{
			EngineHost.Reset();
			EngineHost.LogWriter = Console.Error;
			Commands.Output = Console.Out;
			if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
		}

		/// <summary>Starts the edition with player Anna (-1), chooses her and opens the settings menu.</summary>
		private void OpenSettings(string edition, bool inLevelSelector = false)
		{
			if (Reread(edition) == null)
			{
				PlayerGroup all = user.UserHandler.Instance.CurrentUser.LoadDefaultGroup();
				Player anna = new Player(-1) { playerName = "Anna", localPlayerID = -1 };
				PlayerHandler.SavePlayerToDisk(anna);
				all.AddPlayer(anna);
				all.SaveToFile();
			}
			Run("scene PlayerSelector", "click Canvas/PlayerList/Anna", inLevelSelector ? "scene LevelSelector" : "scene Test",
				inLevelSelector ? "click Canvas/PauseButton" : "click Canvas/LevelSelectorPauseMenuButton", "click Menus/LevelSelectorPauseMenu/buttons/SettingsButton");
		}

		/// <summary>Starts the edition anew; Anna as read from the disk, or null.</summary>
		private Player Reread(string edition = "Card2")
		{
			Commands.Output = TextWriter.Null;
			Scenes.Setup(new HostOptions { Edition = edition, DataFolder = dataFolder });
			EngineHost.LogWriter = TextWriter.Null;
			Scenes.Start();
			return PlayerHandler.LoadPlayer(-1);
		}

		private static TMP_Dropdown Dropdown(string section) => Find(Menu + section + "Settings/" + section + "Dropdown").GetComponent<TMP_Dropdown>();

		private static string[] Pictures() => Enumerable.Range(1, 9).Select(i => Find(Pin + "pictures/picture" + i).GetComponent<Image>().sprite.name).ToArray();

		private static bool DoneEnabled() => Find(Pin + "doneButton").GetComponent<Button>().interactable;

		[Fact]
		public void LetterCaseAndReadingLevelFollowTheEditionAndAreSavedAsChosen()
		{
			game.GameSettings.ReadingLevelSettingsAvailable = null;
			OpenSettings("MeetFrequencies_1");
			Assert.False(Shown("Menus/SettingsMenu/playerSettingsButton"));

			OpenSettings("KirjaintenAanne");
			Run("click Menus/SettingsMenu/playerSettingsButton", "choose " + Menu + "lettercaseSettings/lettercaseDropdown 1");
			Assert.Equal(ItemCase.Lower, PlayerHandler.CurrentPlayer.progress.GetLetterCase());
			Assert.False(Shown(Menu + "readingLevelSettings") || Shown(Menu + "pinButton") || Shown(Menu + "immigrantLangSettings"));

			OpenSettings("Card", true);
			Run("click Menus/SettingsMenu/playerSettingsButton");
			Assert.False(Shown(Menu + "lettercaseSettings"));
			Assert.Equal(new[] { "Automatic", "Letters", "Words", "Sound lengths", "Fluent reading" }, Dropdown("readingLevel").options.Select(o => o.text));
			Run("choose " + Menu + "readingLevelSettings/readingLevelDropdown 3");
			Assert.StartsWith("AuditoryDuration:", Find("LevelSelector").GetComponent<LevelSelectorModule>().nextPlayLevels[1].levelID);
			Player read = PlayerHandler.LoadPlayer(-1);
			read.LoadLocalPlayerProgress();
			Assert.Equal(ReadingLevelSetting.AuditoryDuration, read.progress.GetReadingLevelSetting());
			Assert.Equal(ItemCase.Lower, read.progress.GetLetterCase());
		}

		[Fact]
		public void TheContentLanguageListComesFromTheDataFileAndIsSavedToPlayerAndOverview()
		{
			OpenSettings("MorningCircle");
			Run("click Menus/SettingsMenu/playerSettingsButton");
			Assert.Equal(7, Dropdown("immigrantLang").options.Count);
			Run("choose " + Menu + "immigrantLangSettings/immigrantLangDropdown 5");
			Player read = Reread("MorningCircle");
			read.LoadLocalProgressOverview(false);
			Assert.Equal("so", read.ImmigrantContentLanguage);
			Assert.Equal("so", read.progressOverview.GetString("immigrantContentLang", null));
			OpenSettings("MorningCircle", true);
			Run("click Menus/SettingsMenu/playerSettingsButton");
			Assert.Equal(5, Dropdown("immigrantLang").value);
			Assert.False(Dropdown("immigrantLang").interactable);
		}

		[Fact]
		public void ThePinDialogComposesTheCodeAndItsDoneButtonAllowsOnlyAnEmptyOrFullCode()
		{
			OpenSettings("Card2");
			Run("click Menus/SettingsMenu/playerSettingsButton", "click " + Menu + "pinButton");
			string[] layout = Pictures();
			Assert.Equal(9, layout.Distinct().Count());
			Assert.True(DoneEnabled());
			Run("click " + Pin + "pictures/picture3", "key Alpha1", "key Keypad4");
			Assert.False(DoneEnabled());
			Assert.Equal("hiddenIcon", Find(Pin + "slots/slot1/image").GetComponent<Image>().sprite.name);
			Run("toggle " + Pin + "showCodeToggle on");
			Assert.Equal(layout[2], Find(Pin + "slots/slot1/image").GetComponent<Image>().sprite.name);
			Run("key Backspace", "click " + Pin + "slots/slot1", "key Alpha9", "key Alpha2");
			Assert.Equal("9", Find(Pin + "slots/slot1/text").GetComponent<TMP_Text>().text);
			Run("key Alpha5");
			Assert.True(DoneEnabled());
			Run("key Return");
			Assert.Equal("0_9125", PlayerHandler.CurrentPlayer.passCode);

			// Cancel keeps the code; a partial code cancelled leaves no trace; an empty code clears it.
			Run("click " + Menu + "pinButton", "key Alpha1", "click " + Pin + "CancelButton", "click " + Menu + "pinButton");
			Assert.Equal(layout, Pictures());
			Assert.True(DoneEnabled());
			Assert.Equal("0_9125", PlayerHandler.CurrentPlayer.passCode);
			Run("key Alpha1", "click " + Pin + "ClearButton", "click " + Pin + "doneButton");
			Assert.Null(PlayerHandler.CurrentPlayer.passCode);
			Assert.Null(Reread().passCode);
		}

		[Fact]
		public void EmbeddedSettingsHideTheExitButtonAndSetThePinOnlyInMemory()
		{
			OpenSettings("Card2");
			Run("scene PlayerSettingsEmbedded");
			Assert.False(Shown("Canvas/PlayerSettingsMenu/exitButton"));
			Run("click Canvas/PlayerSettingsMenu/pinButton", "key Alpha1", "key Alpha2", "key Alpha3", "key Alpha4", "key Return");
			Assert.Equal("0_1234", PlayerHandler.CurrentPlayer.passCode);
			Assert.Null(Reread().passCode);
		}
	}
}
