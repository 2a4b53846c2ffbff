/*
 * Boots Game the way the host does, registering the scenes, resources and prefabs by hand, and
 * checks the rules the game start and the menus rest on. These are launch settings, the Escape
 * handler chain, pause causes, menu history and dialog answers, main-thread queueing from another
 * thread, and the conversion of volume to decibels. Pause state and Escape handlers are static, so
 * Dispose and a finally block put them back for later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.files;
using QuateVia.sound;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>
	/// The rules the game start and the menus rest on, run through Game on the engine stand-in.
	/// </summary>
	[Collection("Engine")]
	public class FrameworkTests : EngineTest
	{
		/// <summary>
		/// Clears the Menu pause cause, which Game holds statically, before the shared engine
		/// cleanup runs.
		/// </summary>
		public override void Dispose()
		{
			Game.SetPaused(false, PauseCause.Menu);
			base.Dispose();
		}

		/// <summary>
		/// Starts the game as the host does: the Boot scene with Game, then the player selector
		/// (an empty scene here). Launch settings given replace the shipped file.
		/// </summary>
		private void Boot(string launchSettings = null)
		{
			// Boot can run several times in one test; each run starts from a reset engine and the
			// test's data folder, plus launch settings text, if given, that replaces the shipped
			// LaunchSettings resource.
			EngineHost.Reset();
			EngineHost.LogWriter = null;
			EngineHost.DataFolder = dataFolder;
			if (launchSettings != null)
				EngineHost.RegisterResource("LaunchSettings", () => new TextAsset(launchSettings));
			// The Boot scene holds only a Game object, whose GUI camera is a child object assigned
			// to it.
			EngineHost.RegisterScene("Boot", delegate
			{
				GameObject game = new GameObject("Game");
				GameObject camera = EngineHost.CreateObject("GUICamera", game.transform);
				game.AddComponent<Game>().guiCamera = camera.AddComponent<Camera>();
			});
			EngineHost.RegisterScene("PlayerSelector", delegate { new GameObject("PlayerSelector"); });
			// Both dialog names share one prefab, so MenuManager finds the DialogMenu fields it
			// needs on either dialog.
			foreach (string name in new[] { "ConfirmDialog", "ErrorDialog" })
				EngineHost.RegisterPrefab(name, DialogPrefab);
			UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
			// After two frames the PlayerSelector scene's object is expected to exist, which the
			// first test checks.
			EngineHost.RunFrames(2);
		}

		/// <summary>
		/// Builds a dialog whose title, message and three buttons are each a child object wired
		/// into DialogMenu.
		/// </summary>
		private static GameObject DialogPrefab()
		{
			GameObject root = EngineHost.CreateObject("Dialog", null, true);
			DialogMenu dialog = root.AddComponent<DialogMenu>();
			dialog.title = EngineHost.CreateObject("title", root.transform, true).AddComponent<TextMeshProUGUI>();
			dialog.message = EngineHost.CreateObject("message", root.transform, true).AddComponent<TextMeshProUGUI>();
			dialog.yesButton = EngineHost.CreateObject("yesButton", root.transform, true).AddComponent<Button>();
			dialog.noButton = EngineHost.CreateObject("noButton", root.transform, true).AddComponent<Button>();
			dialog.okButton = EngineHost.CreateObject("okButton", root.transform, true).AddComponent<Button>();
			return root;
		}

		private static void PressEscape()
		{
			// One step after the key press lets GInput handle the key before the asserts run.
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Step();
		}

		[Fact]
		public void LaunchSettingsAreReadFromTheFileAndOverriddenByTheHost()
		{
			Boot();
			// With no override, the shipped settings load without errors, the data folder is the
			// test's own, and no auth server settings are given.
			Assert.Equal(new string[0], EngineHost.Errors);
			Assert.Equal(GameID.KirjaintenAanne, LaunchConfig.Instance.gameID);
			Assert.Equal(dataFolder, LaunchConfig.Instance.DataFolder);
			Assert.Null(LaunchConfig.Instance.AuthServerSettings);
			Assert.NotNull(EngineHost.FindPath("PlayerSelector"));

			string otherFolder = Path.Combine(dataFolder, "other");
			// Lines are key=value and a line starting with # is skipped; here gameID, dataFolder
			// and account are all overridden.
			Boot("# host\ngameID=Card2\ndataFolder=" + otherFolder + "\naccount=teacher\n");
			Assert.Equal(GameID.Card2, LaunchConfig.Instance.gameID);
			Assert.Equal(otherFolder, LaunchConfig.Instance.DataFolder);
			Assert.Equal("teacher", LaunchConfig.Instance.Account);
			LocalSettingsManager.Instance.MusicVolume = 0.25f;
			LocalSettingsManager.Instance.SaveChanges();
			// Local settings are saved in the overridden folder, not in the test's own folder.
			Assert.True(File.Exists(Path.Combine(otherFolder, LocalSettingsManager.FileName)));

			Boot("gameID=NoSuchEdition\n");
			// An unknown gameID is reported as a logged error, not thrown.
			Assert.Contains(EngineHost.Errors, e => e.Contains("No settings for GameID"));
		}

		[Fact]
		public void EscapeGoesToTheNewestHandlerFirstAndStopsWhereConsumed()
		{
			Boot();
			var calls = new List<string>();
			// A handler returns true when it consumes Escape.
			EscapeHandler first = () => { calls.Add("first"); return true; };
			EscapeHandler passing = () => { calls.Add("passing"); return false; };
			GInput.OnEscapePressedEvent += first;
			GInput.OnEscapePressedEvent += passing;
			try
			{
				PressEscape();
				// The newest handler runs first; passing returns false, so Escape goes on to
				// first, which consumes it.
				Assert.Equal(new[] { "passing", "first" }, calls);

				calls.Clear();
				// With first moved to the top, it consumes Escape before passing is ever called.
				GInput.SendEscapeHandlerToTop(first);
				PressEscape();
				Assert.Equal(new[] { "first" }, calls);
			}
			finally
			{
				// GInput's event is static, so removing the handlers here keeps them out of later
				// tests.
				GInput.OnEscapePressedEvent -= first;
				GInput.OnEscapePressedEvent -= passing;
			}

			// Unconsumed, Escape goes back in the menus: a dialog closed so answers no.
			bool? answer = null;
			MenuManager.Instance.ShowConfirmDialog("t", "q", delegate(bool yes) { answer = yes; });
			PressEscape();
			Assert.False(answer);
			Assert.Null(MenuManager.Instance.CurrentMenu);
		}

		[Fact]
		public void TimeStopsWhileAPauseCauseHolds()
		{
			// Setting the same cause twice still holds it only once.
			Game.SetPaused(true, PauseCause.Menu);
			Game.SetPaused(true, PauseCause.Menu);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Game.IsPaused);

			// A cause is held or not; one clear releases it however often it was set.
			Game.SetPaused(false, PauseCause.Menu);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Game.IsPaused);
		}

		[Fact]
		public void MenusKeepAHistoryAndLeavingThemIsReportedOnce()
		{
			Boot();
			MenuManager menus = MenuManager.Instance;
			int left = 0;
			GameObject lastMenu = null;
			menus.OnLeavingMenusListener += delegate(GameObject menu) { left++; lastMenu = menu; };
			var answers = new List<string>();

			menus.ShowConfirmDialog("Delete", "Sure?", delegate(bool yes) { answers.Add("confirm " + yes); });
			GameObject confirm = EngineHost.FindPath("Menus/ConfirmDialog");
			Assert.Equal("Sure?", confirm.GetComponent<DialogMenu>().message.text);
			// A confirm dialog shows yes and no but hides the ok button.
			Assert.False(confirm.GetComponent<DialogMenu>().okButton.gameObject.activeSelf);

			menus.ShowErrorDialog("Error", "Failed");
			GameObject error = EngineHost.FindPath("Menus/ErrorDialog");
			// Opening the error dialog hides the confirm dialog and keeps it in the history.
			Assert.False(confirm.activeSelf);
			Assert.True(error.activeSelf);

			// Back closes the error dialog and shows the confirm dialog again, made only once.
			menus.BackToPreviousMenu();
			Assert.False(error.activeSelf);
			Assert.Same(confirm, EngineHost.FindPath("Menus/ConfirmDialog"));
			Assert.True(confirm.activeSelf);
			// Going back from one menu to another does not count as leaving the menus.
			Assert.Equal(0, left);

			// Yes on the last menu leaves the menus once, then reports the answer.
			confirm.GetComponent<DialogMenu>().Yes();
			Assert.Equal(1, left);
			Assert.Same(confirm, lastMenu);
			Assert.Equal(new[] { "confirm True" }, answers);
			Assert.Null(menus.CurrentMenu);

			// Closing all closes every open menu; one closed without Yes answers no.
			menus.ShowConfirmDialog("Delete", "Sure?", delegate(bool yes) { answers.Add("confirm " + yes); });
			menus.ShowErrorDialog("Error", "Again");
			menus.CloseAllMenus();
			// The second close finds nothing open and reports nothing, so left rises by only one,
			// to 2; the menu reported is the error dialog, which was current.
			menus.CloseAllMenus();
			Assert.Equal(2, left);
			Assert.Same(error, lastMenu);
			Assert.Equal(new[] { "confirm True", "confirm False" }, answers);
			Assert.False(confirm.activeSelf || error.activeSelf);

			// A dialog asked again while open answers its first question no and is open once.
			menus.ShowConfirmDialog("Delete", "First?", delegate(bool yes) { answers.Add("first " + yes); });
			// The second question answers "first" false at once; Yes on the same dialog object
			// then answers only "second" and leaves no menu open.
			menus.ShowConfirmDialog("Delete", "Second?", delegate(bool yes) { answers.Add("second " + yes); });
			confirm.GetComponent<DialogMenu>().Yes();
			Assert.Equal(new[] { "confirm True", "confirm False", "first False", "second True" }, answers);
			Assert.Null(menus.CurrentMenu);
		}

		[Fact]
		public void ActionsQueuedFromAWorkerThreadRunOnceOnTheFrameLoopEvenWhenOneThrows()
		{
			Boot();
			var ran = new List<string>();
			var worker = new System.Threading.Thread(delegate()
			{
				// Both actions are queued from another thread, and neither runs until frames are
				// stepped.
				Loom.QueueOnMainThread(delegate { ran.Add("first"); });
				Loom.QueueOnMainThread(delegate { throw new InvalidOperationException(); });
			});
			worker.Start();
			worker.Join();
			Assert.Empty(ran);

			// Over three frames "first" runs exactly once, alongside the throwing action queued
			// after it.
			EngineHost.RunFrames(3);
			Assert.Equal(new[] { "first" }, ran);
		}

		[Fact]
		public void VolumeBecomesMixerGainInDecibels()
		{
			// Gain is 20 times log10 of the volume: 0.5 gives -6.021 dB and 0.1 gives -20 dB;
			// 0.00001 would give -100 dB but is held at the -80 floor, as 0 is.
			Assert.Equal(0f, BaseSoundEngine.VolumeToGain(1f), 3);
			Assert.Equal(-6.021f, BaseSoundEngine.VolumeToGain(0.5f), 3);
			Assert.Equal(-20f, BaseSoundEngine.VolumeToGain(0.1f), 3);
			Assert.Equal(-80f, BaseSoundEngine.VolumeToGain(0f));
			Assert.Equal(-80f, BaseSoundEngine.VolumeToGain(0.00001f));
		}
	}
}
