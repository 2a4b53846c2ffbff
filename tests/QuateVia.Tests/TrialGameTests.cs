/*
 * Plays the trial game scenes through Run commands on a host started with the Card2 edition for
 * every test, waiting in game time and reading texts, colours, scales and the active scene. Tests
 * that need a player either make one current or save the test player and choose it in the player
 * selector, then check recorded minilogs, played levels and play time. The last test reads content
 * lines straight into a BaseAdaptation to see how entries become trials and which trial comes
 * next. Dispose clears the current player so none is left for the next test.
 */
using System;
using System.IO;
using ProtoBuf;
using QuateVia.adaptation;
using QuateVia.files;
using QuateVia.Host;
using QuateVia.levels;
using QuateVia.player;
using QuateVia.Protobuf.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>The trial games played on their test levels through the host's scenes and
	/// commands, a level of the levels file played from the map, and the content rules they
	/// rest on.</summary>
	[Collection("Engine")]
	public class TrialGameTests : EngineTest
	{
		public TrialGameTests()
		{
			// Each test starts from a host already running the Card2 edition.
			StartHost(new HostOptions { Edition = "Card2" });
		}

		public override void Dispose()
		{
			PlayerHandler.CurrentPlayer = null;
			base.Dispose();
		}

		private static void WaitFor(string path)
		{
			// Waits in 0.5 second steps, at most 40 of them or 20 seconds, until the path is
			// shown.
			for (int i = 0; i < 40 && !Shown(path); i++) Run("wait 0.5");
			Assert.True(Shown(path), path + " never shown");
		}

		[Fact]
		public void JoinDemoJoinsThePartsIntoTheModelReplaysAndEndsIntoTheMap()
		{
			Run("scene JoinDemo", "wait 1");
			// The first part is "it" and the fourth the whole model "itipap"; the second is not
			// shown when the scene opens.
			Assert.Equal("it", Text("JoinDemo/items/Part(Clone)[0]/text"));
			Assert.Equal("itipap", Text("JoinDemo/items/Part(Clone)[3]/text"));
			Assert.False(Shown("JoinDemo/items/Part(Clone)[1]"));
			WaitFor("JoinDemo/buttons/ReplayButton");
			// Once the replay button shows, the third part has shrunk to 0.1.
			Assert.Equal(0.1f, Commands.Find("JoinDemo/items/Part(Clone)[2]").transform.localScale.x, 3);

			// Replay hides the buttons and shows the model at full size again.
			Run("click JoinDemo/buttons/ReplayButton", "wait 0.1");
			Assert.False(Shown("JoinDemo/buttons"));
			Assert.Equal(1f, Commands.Find("JoinDemo/items/Part(Clone)[3]").transform.localScale.x);
			WaitFor("JoinDemo/buttons/NextButton");
			Run("click JoinDemo/buttons/NextButton", "wait 1");
			// Next leads into the map, and with no player nothing is written under players.
			Assert.Equal("GameMapScene", SceneManager.GetActiveScene().name);
			// Started on its own, the scene has no player: nothing is recorded.
			Assert.False(Directory.Exists(Path.Combine(dataFolder, "players")));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void MinimalPairDemoPlaysTheWordsInTurnThenForwardMovesOn()
		{
			Run("scene MinimalPairDemo", "wait 0.3");
			Assert.Equal("ba<b>k</b>e", Text("MinimalPairDemo/items/Word(Clone)[0]/text"));
			// The second word's text is fully transparent while the first one is played.
			Assert.Equal(0f, Commands.Find("MinimalPairDemo/items/Word(Clone)[1]/text").GetComponent<TMP_Text>().color.a);
			Assert.EndsWith("bake", Commands.Find("MinimalPairDemo/trialSoundEngine").GetComponent<AudioSource>().clip.name);
			WaitFor("MinimalPairDemo/forwardButton");
			Run("click MinimalPairDemo/forwardButton", "wait 1");
			// Forward shows the second word, and its forward button is hidden again while it
			// plays.
			Assert.Equal("u<b>ll</b>", Text("MinimalPairDemo/items/Word(Clone)[1]/text"));
			Assert.False(Shown("MinimalPairDemo/forwardButton"));
		}

		[Fact]
		public void DialogueGameRepeatsAWrongAnsweredTrialAndRecordsTheAnswersForThePlayer()
		{
			// The player is set as current directly, so the game's answers are stored under id -7.
			Player player = new Player(-7);
			PlayerHandler.CurrentPlayer = player;
			Run("scene DialogueGame", "wait 0.1");
			Assert.Equal("Lue teksti ja valitse sopiva otsikko.", Text("DialogueGame/instructionsText"));
			Assert.StartsWith("Kinkaju elää", Text("DialogueGame/dialogue/dialogueText"));
			Assert.Equal("3", Text("DialogueGame/answers/Answer(Clone)[2]/answerNumberText"));

			string wrongAnswer = Text("DialogueGame/answers/Answer(Clone)[0]/answerText");
			Run("click DialogueGame/answers/Answer(Clone)[0]");
			// A wrong answer turns red and the other answers stop taking input.
			Assert.Equal(Color.red.ToString(), Commands.Find("DialogueGame/answers/Answer(Clone)[0]").GetComponent<Image>().color.ToString());
			Assert.False(Commands.Find("DialogueGame/answers/Answer(Clone)[2]").GetComponent<Button>().interactable);
			Run("wait 2");
			// After 2 seconds the same trial is back, with its colours reset.
			Assert.Equal("Kinjakun elinympäristö ja ravinto", Text("DialogueGame/answers/Answer(Clone)[2]/answerText"));
			Assert.Equal(1f, Commands.Find("DialogueGame/answers/Answer(Clone)[0]").GetComponent<Image>().color.g);

			// Key 3 picks the third answer, which is right, and the next trial's keypad 2 ends the
			// level into the map.
			Run("key Alpha3", "wait 2");
			Assert.Equal("Mitäs tähän sanot?", Text("DialogueGame/dialogue/dialogueText"));
			Run("key Keypad2", "wait 3");
			Assert.Equal("GameMapScene", SceneManager.GetActiveScene().name);

			FileInfo[] logs = DataStorage.Instance.GetPlayerGameDir(-7, "minilogs").GetFiles();
			Assert.Single(logs);
			ProtoMiniLog log = Serializer.Deserialize<ProtoMiniLog>(new MemoryStream(FileOperations.ReadBinaryFileBytesAuto(logs[0])));
			// The repeated trial is recorded twice: first wrong with the chosen answer text, then
			// right.
			Assert.Equal(new[] { false, true, true }, log.trials.ConvertAll(t => t.answerWasCorrect).ToArray());
			Assert.Equal("Vastaan oikein", log.trials[2].target);
			Assert.Equal(wrongAnswer, log.trials[0].answer);
			// The level time is expected between 5 and 10 seconds, around the 7.1 seconds waited
			// in the scene.
			Assert.InRange(log.levelTime, 5000, 10000);
		}

		/// <summary>Anna in the default group, chosen in the player selector: the map is shown.</summary>
		private static void ChooseAnna()
		{
			// Saved in the default group so that the player list offers it.
			SaveInDefaultGroup(new Player(-1) { playerName = "Anna" });
			Run("scene PlayerSelector", "click Canvas/PlayerList/Anna");
		}

		[Fact]
		public void AChosenPlayerPlaysALevelOfTheFileFromTheMapAndIsBackThereWithTheLevelRecorded()
		{
			ChooseAnna();
			// Clicking a level of the file in the map opens it in the dialogue game.
			Run("click Canvas/LevelList/Letters:A I O", "wait 1");
			Assert.Equal("A a", Text("DialogueGame/dialogue/dialogueText"));
			Run("key Alpha1", "wait 2", "key Alpha2", "wait 2", "key Alpha2", "wait 3");
			Assert.Equal("GameMapScene", SceneManager.GetActiveScene().name);
			Player anna = PlayerHandler.CurrentPlayer;
			// The three answers pass the level, a minilog is recorded for it, and U E S moves to
			// the top of the map's list.
			Assert.True(anna.playedLevels.IsPassed("Letters:A I O"));
			Assert.Equal("Letters:A I O", anna.MiniLogs.ReadMiniLogs()[0].levelID);
			Assert.Equal("Letters:U E S", Find("Canvas/LevelList").transform.GetChild(0).name);
		}

		[Fact]
		public void ALevelPausedResumesAndQuitLeavesItUnrecordedForTheMap()
		{
			ChooseAnna();
			Run("click Canvas/LevelList/Letters:A I O", "wait 1", "click Canvas/PauseButton");
			// Pause stops game time, and Resume starts it again.
			Assert.Equal(0f, Time.timeScale);
			Run("click Menus/PauseMenu/buttons/ResumeButton");
			Assert.Equal(1f, Time.timeScale);
			// Quitting from pause goes back to the map with time running, no level counted as
			// tried, no minilog, and A I O still first.
			Run("key Alpha1", "wait 2", "click Canvas/PauseButton", "click Menus/PauseMenu/buttons/quitButton");
			Assert.Equal("GameMapScene", SceneManager.GetActiveScene().name);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0, PlayerHandler.CurrentPlayer.playedLevels.GetTimesTriedAllLevels());
			Assert.Empty(PlayerHandler.CurrentPlayer.MiniLogs.ReadMiniLogs());
			Assert.Equal("Letters:A I O", Find("Canvas/LevelList").transform.GetChild(0).name);
		}

		[Fact]
		public void ChangePlayerInTheMapsPauseMenuReturnsToTheSelectorAndAddsThePlayTime()
		{
			ChooseAnna();
			// After 3 seconds in the map, changing player clears the current player and returns to
			// the selector.
			Run("wait 3", "click Canvas/PauseButton", "click Menus/LevelSelectorPauseMenu/buttons/changePlayerButton");
			Assert.Equal("PlayerSelector", SceneManager.GetActiveScene().name);
			Assert.Null(PlayerHandler.CurrentPlayer);
			Assert.Equal(1f, Time.timeScale);
			Player anna = PlayerHandler.LoadPlayer(-1);
			anna.LoadLocalProgressOverview();
			// The 3 seconds spent in the map are added to the saved total play time, in
			// milliseconds.
			Assert.InRange(anna.progressOverview.totalPlayTime, 3000, 4000);
		}

		[Fact]
		public void TheMapOffersNoLevelsWithoutAPlayer()
		{
			Run("scene GameMapScene");
			// Without a current player the list stays empty and no exception is raised.
			Assert.Equal(0, Find("Canvas/LevelList").transform.childCount);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ContentEntriesBecomeTrialsAndAWrongResultChoosesTheSameTrialAgain()
		{
			GameLevel level = new GameLevel("Test");
			level.settings.trialSettings.soundFolder = "sound";
			// The "group:" line and the two quoted lines that follow form the first trial.
			level.contentRawData.Add("group:");
			level.contentRawData.Add("\"Two\nlines, \"\"quoted\"\"?\" itemType=\"MODEL\"");
			level.contentRawData.Add("\"No\" target=\"true\"");
			// The bold marks in braces become rich text, and the sound path is the sound folder
			// plus the plain word, as in "sound/bakke".
			level.contentRawData.Add("ba{kk}e} u{l}");
			level.contentRawData.Add("ka la");
			BaseAdaptation adaptation = new BaseAdaptation();
			adaptation.ReadLevel(level);

			Assert.Equal(3, adaptation.trials.Count);
			TrialItem model = adaptation.trials[0].Items[0];
			Assert.Equal(ItemType.MODEL, model.itemType);
			// The outer quotes are removed while the doubled quotes inside stay as written.
			Assert.Equal("Two\nlines, \"\"quoted\"\"?", model.RichText);
			Assert.True(adaptation.trials[0].Items[1].target);
			Assert.False(model.target);

			TrialItem pair = adaptation.trials[1].Items[0];
			Assert.Equal(2, adaptation.trials[1].Items.Count);
			Assert.Equal("ba<b>kk</b>e", pair.RichText);
			Assert.Equal("sound/bakke", pair.FirstItemSound.GetRandomSound());

			// "ka la" gives the parts "ka" and "la" plus "kala" as a model item third.
			TrialItem word = adaptation.trials[2].Items[2];
			Assert.Equal(ItemType.MODEL, word.itemType);
			Assert.Equal("kala", word.PlainText);
			Assert.Equal(1, adaptation.trials[2].Items[1].originalIndex);

			// The first call gives the first trial.
			Assert.Same(adaptation.trials[0], adaptation.GetNextTrial(false));
			// Passing true brings the same trial again.
			Assert.Same(adaptation.trials[0], adaptation.GetNextTrial(true));
			// Passing false moves on to the next trial.
			Assert.Same(adaptation.trials[1], adaptation.GetNextTrial(false));
			adaptation.GetNextTrial(false);
			// After the last of the three trials the next call gives null.
			Assert.Null(adaptation.GetNextTrial(false));
		}
	}
}
