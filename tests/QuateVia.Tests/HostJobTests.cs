/*
 * Drives the game through the engine host. Each test starts it with an edition and optional DPI,
 * then feeds text commands such as scene, click, key, type, choose and wait through Run. It finds
 * objects by hierarchy path with Shown, Get and Find and checks them, along with time scale,
 * screen size, mixer gains, the settings file, the host's error list and the log text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QuateVia.Host;
using QuateVia.sound;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>
	/// Game start, modules, menus and the host, run through the game's own code as the host joins it: the host's scenes
	/// and prefabs, the game started from Boot, and the host's commands.
	/// </summary>
	[Collection("Engine")]
	public class HostJobTests : EngineTest
	{
		/// <summary>
		/// Passed to StartHost as the log; tests search its text for lines the game writes, such as
		/// dialog results, layout changes and finished waits.
		/// </summary>
		private readonly StringWriter log = new StringWriter();

		public override void Dispose()
		{
			// A progress dialog left open would keep its Escape handler in GInput's static stack.
			ProgressDialogUI.CloseProgressDialog();
			base.Dispose();
		}

		/// <summary>
		/// Only the camera test passes a dpi; the others leave -1 in HostOptions as it stands.
		/// </summary>
		private void Start(string edition = "KirjaintenAanne", float dpi = -1f)
		{
			StartHost(new HostOptions { Edition = edition, Dpi = dpi }, log);
		}

		/// <summary>
		/// GetFloat returns false for a parameter the mixer does not expose, which fails the test
		/// instead of returning a default gain.
		/// </summary>
		private static float Gain(string parameter)
		{
			Assert.True(MusicEngine.Instance.audioMixer.GetFloat(parameter, out float gain));
			return gain;
		}

		[Fact]
		public void TheGameStartsForTheEditionGivenAndAnUnknownEditionLogsTheError()
		{
			Start("Card2");
			Assert.Equal(GameID.Card2, LaunchConfig.Instance.gameID);
			Assert.Equal("PlayerSelector", SceneManager.GetActiveScene().name);
			Assert.True(Shown("Canvas/SoundButton"));
			Assert.Empty(EngineHost.Exceptions);

			// An unknown edition name still starts the game: the missing settings are logged as an
			// error and the player selector opens anyway.
			Start("NoSuchEdition");
			Assert.Contains("Error: No settings for GameID -1", EngineHost.Errors);
			Assert.Equal("PlayerSelector", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void ThePauseMenuPausesAndItsButtonsFollowTheMenuType()
		{
			Start();
			// The full pause menu stops time; which buttons it shows depends on the menu type and
			// the edition, and here quit shows the map icon.
			Run("scene Test", "click Canvas/PauseMenuButton");
			Assert.Equal(0f, Time.timeScale);
			Assert.False(Shown("Menus/PauseMenu/buttons/SettingsButton"));
			Assert.False(Shown("Menus/PauseMenu/buttons/infoButton"));
			Assert.True(Shown("Menus/PauseMenu/buttons/FeedbackButton"));
			Assert.Equal("MapIcon", Get<Image>("Menus/PauseMenu/buttons/quitButton/quitButtonIcon").sprite.name);
			Run("click Menus/PauseMenu/buttons/ResumeButton");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Shown("Menus/PauseMenu"));

			// The level selector variant hides quit but keeps change player and info, and Escape
			// closes it and restores time.
			Run("click Canvas/LevelSelectorPauseMenuButton");
			Assert.False(Shown("Menus/LevelSelectorPauseMenu/buttons/quitButton"));
			Assert.True(Shown("Menus/LevelSelectorPauseMenu/buttons/changePlayerButton"));
			Assert.True(Shown("Menus/LevelSelectorPauseMenu/buttons/infoButton"));
			Run("key Escape");
			Assert.Equal(1f, Time.timeScale);

			Run("click Canvas/MinimalPauseMenuButton");
			Assert.False(Shown("Menus/MinimalPauseMenu/buttons/quitButton"));
			Assert.False(Shown("Menus/MinimalPauseMenu/buttons/changePlayerButton"));
		}

		[Fact]
		public void WhereFeedbackIsOffTheExitAndPauseMenusHideItAndTheExitMenuPausesUntilLeft()
		{
			// In Card2 the feedback button is hidden in both the exit menu and the pause menu, and
			// the quit button uses the quit icon rather than the map icon.
			Start("Card2");
			Run("click Canvas/ExitButton");
			Assert.Equal(0f, Time.timeScale);
			Assert.False(Shown("Menus/PlayerSelectorExitMenu/FeedbackButton"));
			Run("click Menus/PlayerSelectorExitMenu/BackButton");
			Assert.Equal(1f, Time.timeScale);

			Run("scene Test", "click Canvas/PauseMenuButton");
			Assert.False(Shown("Menus/PauseMenu/buttons/FeedbackButton"));
			Assert.Equal("QuitIcon", Get<Image>("Menus/PauseMenu/buttons/quitButton/quitButtonIcon").sprite.name);
		}

		[Fact]
		public void TheResolutionMenuListsLargestFirstAndRevertsAnUnconfirmedResolution()
		{
			Start();
			Run("click Canvas/ResolutionButton");
			const string lines = "Menus/Resolution Menu/resolutionPanel/resolutionContents/";
			List<string> labels = new List<string>();
			for (int i = 0; i < 7; i++) labels.Add(Get<TextMeshProUGUI>(lines + "ResolutionLine(Clone)[" + i + "]/Label").text);
			// Lines are expected widest first, then tallest. Known ratios show their name, and
			// 2560 x 1080 shows its ratio with two decimals, 2560 / 1080 ≈ 2.37.
			Assert.Equal(new[] { "2560 x 1080 <alpha=#66>(2.37)", "1920 x 1200 <alpha=#66>(16:10)", "1920 x 1080 <alpha=#66>(16:9)",
				"1680 x 1050 <alpha=#66>(16:10)", "1280 x 1024 <alpha=#66>(5:4)", "1280 x 720 <alpha=#66>(16:9)", "1024 x 768 <alpha=#66>(4:3)" }, labels);
			// Index 2, 1920 x 1080, is the current resolution, so its toggle starts on.
			Assert.True(Get<Toggle>(lines + "ResolutionLine(Clone)[2]").isOn);

			// Apply changes resolution and quality at once and opens the confirm dialog.
			// Unanswered, it reverts about 10 s later: still 1024 wide at 9.8 s, and back to 1920
			// x 1080 at quality 2 by 10.1 s.
			Run("click " + lines + "ResolutionLine(Clone)[6]", "choose Menus/Resolution Menu/qualitySlider 0", "click Menus/Resolution Menu/ApplyButton");
			Assert.Equal(1024, Screen.width);
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			Assert.True(Shown("Menus/Resolution Menu/confirmDialog"));
			Run("wait 9.8");
			Assert.Equal(1024, Screen.width);
			Run("wait 0.3");
			Assert.Equal(1920, Screen.width);
			Assert.Equal(1080, Screen.height);
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			Assert.False(Shown("Menus/Resolution Menu/confirmDialog"));

			// Accepted, the new resolution outlasts the timeout and the menu closes.
			Run("click " + lines + "ResolutionLine(Clone)[3]", "click Menus/Resolution Menu/ApplyButton", "click Menus/Resolution Menu/confirmDialog/AcceptButton", "wait 11");
			Assert.Equal(1680, Screen.width);
			Assert.False(Shown("Menus/Resolution Menu"));
		}

		[Fact]
		public void TheSoundMenuAndVolumePanelLoadAndSaveTheVolumesAndSetTheMixer()
		{
			Directory.CreateDirectory(dataFolder);
			// Written before Start so the host loads music at 0 and effects at 0.25 from this
			// file.
			File.WriteAllText(Path.Combine(dataFolder, "LocalSettings.txt"), "MusicVolume=0\nEffectsVolume=0.25\n");
			Start();
			AudioSource music = MusicEngine.Instance.musicSource;
			Assert.False(music.isPlaying);
			Run("click Canvas/SoundButton");
			Assert.Equal(0.25f, Get<Slider>("Menus/SoundMenu/effects").value);
			// Slider values reach the mixer through VolumeToGain; 0 gives -80 and shows the
			// disabled icon, 1 gives 0.
			Run("choose Menus/SoundMenu/music 0.5");
			Assert.Equal(BaseSoundEngine.VolumeToGain(0.5f), Gain("MusicVolume"));
			Run("choose Menus/SoundMenu/effects 0");
			Assert.Equal(-80f, Gain("EffectsVolume"));
			Assert.True(Shown("Menus/SoundMenu/effects/disabledIcon"));
			Run("click Menus/SoundMenu/SaveButton", "click Menus/SoundMenu/BackButton");
			// Music that was off starts when the menu closes after its volume was raised.
			Assert.True(music.isPlaying);
			Assert.Contains("EffectsVolume=0", File.ReadAllLines(Path.Combine(dataFolder, "LocalSettings.txt")));

			// Opening the volume panel stops the music while it is open, as the sound menu does
			// below; closing the panel restarts it because the music volume is above zero.
			Run("click Canvas/VolumeButton");
			Assert.False(music.isPlaying);
			Assert.Equal(0f, Get<Slider>("Canvas/VolumePanel/effects").value);
			Run("choose Canvas/VolumePanel/music 1", "click Canvas/VolumePanel/SaveButton", "click Canvas/VolumePanel/CloseButton");
			Assert.True(music.isPlaying);
			Assert.Equal(0f, Gain("MusicVolume"));
			Assert.Contains("MusicVolume=1", File.ReadAllLines(Path.Combine(dataFolder, "LocalSettings.txt")));
			Run("click Canvas/SoundButton");
			Assert.False(music.isPlaying);
		}

		[Fact]
		public void TheTextFieldDialogAppliesOnlyWithTextReportsAndAppliesOnEnter()
		{
			Start();
			Run("scene Test", "click Canvas/TextFieldButton");
			// OK stays disabled until the field holds text.
			Assert.False(Get<Button>("Menus/TextFieldDialog/okButton").IsInteractable());
			Run("type Menus/TextFieldDialog/inputField Anna Berg", "click Menus/TextFieldDialog/okButton");
			// The test scene logs each result; a cancel reports null as the text.
			Assert.Contains("TextFieldDialog result: canceled False, text Anna Berg", log.ToString());

			Run("click Canvas/TextFieldButton", "type Menus/TextFieldDialog/inputField abc", "click Menus/TextFieldDialog/CancelButton");
			Assert.Contains("TextFieldDialog result: canceled True, text null", log.ToString());

			// Return on the still empty field leaves the dialog open; it then closes with the text
			// typed after, reported as not canceled.
			Run("click Canvas/TextFieldButton", "key Return", "type Menus/TextFieldDialog/inputField Enter");
			Assert.Contains("TextFieldDialog result: canceled False, text Enter", log.ToString());
			Assert.False(Shown("Menus/TextFieldDialog"));
		}

		[Fact]
		public void TheProgressDialogShowsHidesRestoresClosesAndSwallowsEscape()
		{
			Start();
			// The dialog opened over the pause menu takes Escape first, so the pause menu stays
			// shown.
			Run("scene Test", "click Canvas/PauseMenuButton", "click Canvas/TestToggle");
			Assert.True(Shown("ProgressDialogCanvas(Clone)"));
			Assert.Equal("progress test", Get<TextMeshProUGUI>("ProgressDialogCanvas(Clone)/ProgressBar/title").text);
			Run("key Escape");
			Assert.True(Shown("Menus/PauseMenu"));

			// Hide and restore only change the canvas group alpha, between 0 and 1; the dialog
			// stays open.
			Run("click Canvas/HideProgressButton");
			Assert.Equal(0f, Get<CanvasGroup>("ProgressDialogCanvas(Clone)").alpha);
			Run("click Canvas/RestoreProgressButton");
			Assert.Equal(1f, Get<CanvasGroup>("ProgressDialogCanvas(Clone)").alpha);

			// Once the dialog is closed its Escape handler is gone, so Escape reaches the pause
			// menu and closes it.
			Run("click Canvas/TestToggle");
			Assert.False(Shown("ProgressDialogCanvas(Clone)"));
			Run("key Escape");
			Assert.False(Shown("Menus/PauseMenu"));
			Run("click Canvas/TestToggle");
			Assert.True(Shown("ProgressDialogCanvas(Clone)"));

			// A hidden item disables its bar; the dialog shown again shows it.
			Get<ProgressDialogUI>("ProgressDialogCanvas(Clone)").SetParams(new ProgressDialogUI.ProgressParams("ProgressDialog") { hide = true });
			Run("wait 0.1");
			Assert.False(Shown("ProgressDialogCanvas(Clone)"));
			// Toggling twice closes and reopens the dialog, which must bring the hidden bar back.
			Run("click Canvas/TestToggle", "click Canvas/TestToggle");
			Assert.True(Shown("ProgressDialogCanvas(Clone)/ProgressBar"));
		}

		[Fact]
		public void TheCameraAndCanvasHelpersFollowScreenDpiQualityAndContent()
		{
			Start(dpi: 144f);
			Run("scene Test");
			// With dpi 144 the canvas scale factor is expected to be 2 and the drag threshold 28
			// pixels.
			Assert.Equal(2f, Get<Canvas>("Canvas").scaleFactor);
			Assert.Equal(28, Get<EventSystem>("EventSystem").pixelDragThreshold);
			// At the starting quality the main camera renders into a texture and its firstPass
			// child is active; at quality 0 both are off.
			Assert.NotNull(Get<Camera>("MainCamera").targetTexture);
			Assert.True(Shown("MainCamera/firstPass"));
			Assert.Equal(300f, Find("Canvas/ImageArea/Image").transform.localScale.x);
			Assert.Equal(320f, ((RectTransform)Find("Canvas/ImageArea").transform).rect.width);
			Assert.Contains("ImageArea dimensions changed: 320 x 320", log.ToString());
			Run("type Canvas/TextInput one\\ntwo\\nthree");
			// Three lines of 36-point text with 1.2 spacing give 36 × (1 + 1.2 × 2) + 2 = 124.4 as
			// the preferred height.
			Assert.Equal(36f * (1f + 1.2f * 2f) + 2f, Get<LayoutElement>("Canvas/FittedText").preferredHeight, 3);

			Screen.SetResolution(1024, 768, true);
			Run("wait 0.1");
			// Checked after a frame has run: 1024 / 768 ≈ 1.333.
			Assert.Equal(1024f / 768f, Get<Camera>("UICamera").aspect, 3);
			QualitySettings.SetQualityLevel(0);
			// The scene is loaded again after the quality change before the camera is checked.
			Run("scene Test");
			Assert.Null(Get<Camera>("MainCamera").targetTexture);
			Assert.False(Shown("MainCamera/firstPass"));
		}

		[Fact]
		public void TheTextAlphaTweenAndTheParticlesRunOnGameTime()
		{
			Start();
			Run("scene Test", "wait 1");
			Assert.Equal(0.5f, Get<TextMeshProUGUI>("Canvas/FadingText").color.a, 1);
			Assert.Equal(3, Get<ItemParticles>("Particles").emittedPositions.Count);
			Assert.Equal(new Vector3(1, 2, 0), Get<ItemParticles>("Particles").emittedPositions[0]);

			// With the pause menu open time is stopped, so a second of waiting emits nothing.
			// After Escape, 1.1 s more of game time brings the text alpha to 0 and the count to 5.
			Run("click Canvas/PauseMenuButton", "wait 1");
			Assert.Equal(3, Get<ItemParticles>("Particles").emittedPositions.Count);
			Run("key Escape", "wait 1.1");
			Assert.Equal(0f, Get<TextMeshProUGUI>("Canvas/FadingText").color.a);
			Assert.Equal(5, Get<ItemParticles>("Particles").emittedPositions.Count);
		}

		[Fact]
		public void OpenUrlOpensItsUrlAndWaitForRealSecondsEndsWhileTimeIsStopped()
		{
			Start();
			Run("scene Test", "click Canvas/OpenUrlButton");
			// The host holds the last address opened, so the test checks it there.
			Assert.Equal("https://example.com/quatevia", EngineHost.LastOpenedURL);

			// With time stopped, the 1-second real-time wait is not done at 0.9 s but is by 1.1 s,
			// which shows it counts unscaled time.
			Run("click Canvas/PauseMenuButton", "click Canvas/WaitButton", "wait 0.9");
			Assert.DoesNotContain("WaitForRealSeconds(1) done", log.ToString());
			Run("wait 0.2");
			Assert.Contains("WaitForRealSeconds(1) done after 1.00 real s, time scale 0", log.ToString());
		}
	}
}
