/*
 * Plays FreestyleForming in the Card2 edition as player -7. That player's progress is loaded in
 * the constructor and later read back from disk to check what was saved. Form picks pieces by
 * their text and then presses the forward button to submit the word, while the hint words show
 * starred pieces and mask the rest. A second test reads level content straight into
 * FreestyleFormingAdaptation to check trial grouping, item order and the known-word checker that
 * decides which trial comes next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.adaptation;
using QuateVia.Host;
using QuateVia.ingame.freestyleforming;
using QuateVia.levels;
using QuateVia.player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>FreestyleForming played on its test level through the host's scene and commands,
	/// and the content and known-word rules it rests on.</summary>
	[Collection("Engine")]
	public class FreestyleFormingTests : EngineTest
	{
		/// <summary>
		/// Each test gets its own host run and player; CurrentPlayer is static, and Dispose clears
		/// it.
		/// </summary>
		public FreestyleFormingTests()
		{
			StartHost(new HostOptions { Edition = "Card2" });
			Player player = new Player(-7);
			player.LoadLocalPlayerProgress();
			PlayerHandler.CurrentPlayer = player;
		}

		public override void Dispose()
		{
			PlayerHandler.CurrentPlayer = null;
			base.Dispose();
		}

		private static Color Colour(string path) => Commands.Find(path).GetComponent<Image>().color;

		/// <summary>Clicks the pieces with these texts in the item holders, then the forward button.</summary>
		private static void Form(params string[] texts)
		{
			foreach (string text in texts)
			{
				Transform pool = Commands.Find("FreestyleForming/pieces").transform;
				// The index of the first piece in the pool with this text gives the path to click.
				int i = 0;
				while (pool.GetChild(i).GetComponentInChildren<TMP_Text>().text != text) i++;
				Run("click FreestyleForming/pieces/Piece(Clone)[" + i + "]");
			}
			Run("click FreestyleForming/forwardButton");
		}

		[Fact]
		public void FoundWordsAreRevealedAndKeptKnownWrongOnesClearedAndAllFoundMovesOn()
		{
			const string hint = "FreestyleForming/hintWordsPanel/HintWord(Clone)[1]";
			const string firstHolder = "FreestyleForming/sentencePanel/wordHolders/WordHolder(Clone)[0]";
			Run("scene FreestyleForming", "wait 1");
			// A starred piece shows in its hint and each other character is a star: "ha*" in "ha
			// jo si ko" gives "ha" followed by six stars.
			Assert.Equal("**********!", Text("FreestyleForming/hintWordsPanel/HintWord(Clone)[0]/text"));
			Assert.Equal("ha******", Commands.Find(hint + "/text").GetComponent<TMP_Text>().text);

			// A form that is none of the words gives its placed piece a colour with green at 0.5,
			// and the holders are emptied after a second.
			Form("ha", "|");
			Assert.Equal(0.5f, Colour(firstHolder + "/Piece(Clone)").g);
			Run("wait 1");
			Assert.Equal(0, Commands.Find(firstHolder).transform.childCount);

			Form("ha", "jo", "si", "ko", "|");
			Assert.Equal("hajosiko", Commands.Find(hint + "/text").GetComponent<TMP_Text>().text);
			Run("wait 1.5");
			Player read = new Player(-7);
			read.LoadLocalPlayerProgress();
			// Progress is kept per trial name as the set of words found, read here through a newly
			// loaded player, so it must be on disk.
			Assert.Equal(new[] { "hajosiko" }, read.progress.GetSetting<Dictionary<string, HashSet<string>>>(ProgressID.FreestyleFormingProgress, null)["h e v o n e n | ha* jo si ko | j'ai dit non !* |"]);

			Form("ha", "jo", "si", "ko", "|");
			// A word that was already found highlights its hint instead of being scored again.
			Assert.True(Colour(hint).r < 1f && Colour(hint).g == 1f);
			// Clicking a placed piece takes it back out of its holder.
			Run("click " + firstHolder + "/Piece(Clone)");
			Assert.Equal(0, Commands.Find(firstHolder).transform.childCount);
			Form("h", "e", "v", "o", "n", "e", "n", "|");
			Run("wait 1.5");
			Form("j'ai", "dit", "non", "!", "|");
			// Once every word is found, the game moves to GameMapScene.
			Run("wait 3");
			Assert.Equal("GameMapScene", SceneManager.GetActiveScene().name);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ContentGivesPiecesAndHintWordsAndATrialIsKeptUntilAllItsWordsAreKnown()
		{
			GameLevel level = new GameLevel("FreestyleForming");
			// "group:" ends a trial, so the first two lines join into one trial and the last line
			// makes a second.
			level.contentRawData.AddRange(new[] { "ha* jo si ko |", "ta lo* | lo ta |", "group:", "j'ai dit non !* |" });
			FreestyleFormingAdaptation adaptation = new FreestyleFormingAdaptation();
			adaptation.ReadLevel(level);
			Trial first = adaptation.trials[0];
			Assert.Equal(2, adaptation.trials.Count);
			Assert.Equal("ha* jo si ko | ta lo* | lo ta |", first.trialName);
			List<TrialItem> hints = first.Items.FindAll(item => item.itemType == ItemType.MODEL);
			// Hint items print the starred piece in brackets and join the other pieces without
			// spaces.
			Assert.Equal(new[] { "[ha]josiko", "ta[lo]", "lota" }, hints.ConvertAll(item => item.PlainText));
			List<TrialItem> pieces = first.Items.FindAll(item => item.itemType != ItemType.MODEL);
			Assert.Equal("ha jo si ko | ta lo | lo ta |", string.Join(" ", pieces.ConvertAll(item => item.PlainText)));
			// originalIndex counts within the piece's own line: pieces[4] is the "|" that ends "ha
			// jo si ko |", at 4, and pieces[6] is the "lo" in "ta lo |", at 1.
			Assert.Equal(4, pieces[4].originalIndex);
			Assert.Equal(1, pieces[6].originalIndex);

			IFreestyleItemKnownCheck checker = level.settings.adaptationSettings.GetAdaptationParam<IFreestyleItemKnownCheck>(FreestyleFormingAdaptation.AdaptationParams.itemKnownChecker, null);
			// The level's default checker keeps known words per trial name: setting false removes
			// a word, and a word known in one trial is not known in another.
			Assert.IsType<FreeStyleItemKnownChecker>(checker);
			Assert.False(checker.IsKnown(first.trialName, "hajosiko"));
			checker.SetKnown(first.trialName, "talo", true);
			checker.SetKnown(first.trialName, "hajosiko", true);
			checker.SetKnown(first.trialName, "hajosiko", false);
			Assert.False(checker.IsKnown(first.trialName, "hajosiko"));
			Assert.True(checker.IsKnown(first.trialName, "talo"));
			Assert.False(checker.IsKnown("j'ai dit non !* |", "talo"));

			// Until readyForNewTrial is set, the same trial is returned each time.
			Assert.Same(first, adaptation.GetNextTrial(false));
			Assert.Same(first, adaptation.GetNextTrial(false));
			adaptation.readyForNewTrial = true;
			Assert.Same(adaptation.trials[1], adaptation.GetNextTrial(false));

			// A trial whose words are all known is passed over.
			checker.SetKnown(first.trialName, "hajosiko", true);
			checker.SetKnown(first.trialName, "lota", true);
			FreestyleFormingAdaptation next = new FreestyleFormingAdaptation();
			next.ReadLevel(level);
			// With hajosiko, talo and lota all known, a fresh adaptation skips the first trial,
			// and once the second is done none is left.
			Assert.Same(next.trials[1], next.GetNextTrial(false));
			next.readyForNewTrial = true;
			Assert.Null(next.GetNextTrial(false));
		}
	}
}
