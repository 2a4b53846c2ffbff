/*
 * Builds minilogs with the game's own ProtoMiniLog classes, saves them for players made on the
 * spot, and checks what level selectors, dimension triggers, stats providers, the
 * PlayerDataProcessor and the alert processors make of them. The constructor prepares the engine
 * host and the default levels without starting a host. NewPlayer loads an edition's GameSettings
 * and makes a fresh player current, and stats providers and dimension settings are read from
 * GameSettings after that. Log turns short trial strings into log entries, and Dispose saves
 * pending player data and clears the current player before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuateVia.adaptation;
using QuateVia.adaptation.dimension;
using QuateVia.game;
using QuateVia.levels;
using QuateVia.levelselector;
using QuateVia.player;
using QuateVia.player.alerts;
using QuateVia.player.stats;
using QuateVia.Protobuf.Logging;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>Level lists, player statistics and alerts over minilogs written with the game's own classes, and their rules.</summary>
	[Collection("Engine")]
	public class StatsTests : EngineTest
	{
		/// <summary>
		/// A subclass that adds nothing, so that BaseLevelSelector's own next-level logic can be
		/// put on a GameObject.
		/// </summary>
		private class Selector : BaseLevelSelector
		{
		}

		/// <summary>
		/// Decremented on each NewPlayer call, so the players of one test get the distinct ids -1,
		/// -2, -3 and so on.
		/// </summary>
		private long nextID = -1;

		public StatsTests()
		{
			// The host is reset and pointed at this test's data folder with no log writer, and the
			// default levels file is loaded, all without starting a host.
			EngineHost.Reset();
			EngineHost.DataFolder = dataFolder;
			EngineHost.LogWriter = null;
			GameLevels.LevelsResourcePath = GameLevels.DEFAULT_LEVELS_FILE;
			GameLevels.CreateInstance();
		}

		public override void Dispose()
		{
			// Pending player data is written before the current player is cleared and the base
			// cleanup runs.
			PlayerDataSaver.Instance.SaveToDisk();
			PlayerHandler.CurrentPlayer = null;
			base.Dispose();
		}

		private Player NewPlayer(GameID edition = GameID.Card2)
		{
			// Settings are loaded before the player is made, and they decide which level lists,
			// dimension settings and stats provider apply to it.
			GameSettings.LoadSettings(edition);
			Player player = new Player(nextID--);
			PlayerHandler.SavePlayerToDisk(player);
			PlayerHandler.CurrentPlayer = player;
			return player;
		}

		/// <summary>A log of the level, ended days ago, of trials "target", "target!" (wrong) or "target>answer" (wrong).</summary>
		private static ProtoMiniLog Log(string level, double daysAgo, long ms, params string[] trials)
		{
			// Timestamp is UtcNow moved back by daysAgo, in ticks, and levelTime is the given
			// milliseconds.
			ProtoMiniLog log = new ProtoMiniLog { levelID = level, timestamp = DateTime.UtcNow.AddDays(-daysAgo).Ticks, levelTime = ms };
			foreach (string t in trials)
			{
				// "b>d!" loses its "!" and splits into target "b" and answer "d", which is wrong;
				// "a!" gives target and answer "a", also wrong; only a plain "a" is right.
				string[] parts = t.TrimEnd('!').Split('>');
				// Every trial gets a selectable time of 2 seconds, and the answer is the last
				// part, so it equals the target unless ">" names another.
				log.trials.Add(new ProtoMiniLogTrial { target = parts[0], answerWasCorrect = !t.EndsWith("!") && parts.Length == 1, trialSelectableTime = 2f, answer = parts.Last() });
			}
			return log;
		}

		private static string[] Times(int count, string trial) => Enumerable.Repeat(trial, count).ToArray();

		private static List<string> Next(Selector selector)
		{
			// The list is rebuilt from the current player's state on each call, so a change made
			// just before is reflected.
			selector.RecreateNextPlayLevels();
			return selector.nextPlayLevels.ConvertAll(l => l.levelID);
		}

		[Fact]
		public void EachChooserGivesThePlayersNextLevelsFromItsStreams()
		{
			Selector selector = new GameObject("map").AddComponent<Selector>();
			Player player = NewPlayer(GameID.KirjaintenAanne);
			// A new KirjaintenAanne player with no logs gets the assessment and the first two
			// letter levels.
			Assert.Equal(new[] { "Assessment:Letters", "Letters:A I O", "Letters:U E S" }, Next(selector));
			// Setting the reading level to Fluency switches the later entries to fluency sentence
			// levels.
			player.progress.SetSetting(ProgressID.readingLevelSetting, ReadingLevelSetting.Fluency);
			Assert.Equal(new[] { "Assessment:Letters", "Fluency:Sentences 1", "Fluency:Sentences 2" }, Next(selector));

			player = NewPlayer(GameID.Card);
			foreach (string id in new[] { "Letters:A I O", "Letters:U E S", "Letters:T K L" })
				player.MiniLogs.SaveMiniLog(Log(id, 0, 1000, "a"));
			// The three letter levels, each with one right answer, are passed, so the Card list
			// moves on to a story, the next letters and syllables.
			Assert.Equal(new[] { "Stories:The cat", "Letters:M N R", "Syllables:Open syllables 1" }, Next(selector));

			// Half of the answers right passes a level; fewer does not.
			player = NewPlayer(GameID.Card2);
			// One right answer out of two, which is 50 %, passes A I O.
			player.MiniLogs.SaveMiniLog(Log("Letters:A I O", 0, 1000, "a", "a!"));
			// One out of three, about 33 %, does not pass, so U E S is offered again first.
			player.MiniLogs.SaveMiniLog(Log("Letters:U E S", 0, 1000, "u", "u!", "u!"));
			Assert.Equal(new[] { "Letters:U E S", "Letters:T K L", "Letters:M N R" }, Next(selector));
		}

		[Fact]
		public void DimensionTriggersUnlockContentFireOnceAndTheFluencyTriggerSwitchesTheLevelList()
		{
			Selector selector = new GameObject("map").AddComponent<Selector>();
			Player player = NewPlayer(GameID.DimensionDemo);
			DimensionSettings dimensions = GameSettings.dimensionSettings;
			Assert.Equal(new[] { "Assessment:Start", "Assessment:Letters", "Letters:A I O" }, Next(selector));

			// 8 of the 12 letters (0.6) known: the trigger's required level is offered, and the
			// trigger fires once it was played; syllable levels are held at 0 until then.
			player.MiniLogs.SaveMiniLog(Log("Letters:A I O", 0, 1000, "aiouestk".SelectMany(c => Times(4, c.ToString())).ToArray()));
			dimensions.CheckDimensionTriggers(player);
			// The trigger's required level is put second in the list, and syllable_training is
			// still off until it has been played.
			Assert.Equal(new[] { "Assessment:Start", "SyllableTraining:Syllable training 1", "Assessment:Letters" }, Next(selector));
			Assert.False(player.progress.CheckAdaptationTriggers(new[] { "syllable_training" }));
			// A log of that level with no trials counts as played, and the next check turns the
			// trigger on.
			player.MiniLogs.SaveMiniLog(Log("SyllableTraining:Syllable training 1", 0, 1000));
			dimensions.CheckDimensionTriggers(player);
			Assert.True(player.progress.CheckAdaptationTriggers(new[] { "syllable_training" }));

			// Both minimal pair triggers queue the demo level, once.
			string[] syllables = GameLevels.Instance.GetItems(ContentType.Syllables).ToArray();
			string[] words = GameLevels.Instance.GetItems(ContentType.Words).OrderBy(w => w).ToArray();
			// All syllables and the first 18 words in alphabetical order, 4 right answers each, in
			// one log whose level is null.
			player.MiniLogs.SaveMiniLog(Log(null, 0, 1000, syllables.Concat(words.Take(18)).SelectMany(w => Times(4, w)).ToArray()));
			dimensions.CheckDimensionTriggers(player);
			// Checking twice shows the triggers fire once: the demo level is queued a single time.
			dimensions.CheckDimensionTriggers(player);
			Assert.True(player.progress.CheckAdaptationTriggers(new[] { "words", "diphtongs", "minimalPairs" }));
			Assert.Equal(new[] { "Demo:Minimal pair demo 1" }, player.progress.GetSetting<List<string>>(ProgressID.levelQueue, null));
			// The queued level comes before everything else in the next list.
			Assert.Equal("Demo:Minimal pair demo 1", Next(selector)[0]);

			// With all words known, the fluency trigger switches the levels file, turns the
			// Letters dimension off and reloads the levels, so letter levels are gone.
			player.MiniLogs.SaveMiniLog(Log(null, 0, 1000, words.SelectMany(w => Times(4, w)).ToArray()));
			dimensions.CheckDimensionTriggers(player);
			Assert.Equal("levels/fluency_levels.txt", player.progress.GetSetting(ProgressID.LevelsFile, ""));
			Assert.False(player.progress.IsDimensionOn(ContentType.Letters));
			Assert.NotNull(GameLevels.Instance.GetLevel("Fluency:Reading 1", true));
			Assert.Null(GameLevels.Instance.GetLevel("Letters:A I O", true));

		}

		[Fact]
		public void EkapeliAlkuStatisticsGiveKnownLettersReadingLevelSpeedAndTheLowReadingAlertAt700Trials()
		{
			Player player = NewPlayer(GameID.Card);
			// A is right 4 times out of 4; in the next log s is right 4 of 4 and b only 3 of 5, so
			// 2 letters are known and b gets the lower case letter alert.
			player.MiniLogs.SaveMiniLog(Log("Letters:A I O", 4, 60000, Times(4, "A")));
			player.MiniLogs.SaveMiniLog(Log("Letters:U E S", 3, 60000, Times(4, "s").Concat(new[] { "b", "b>d!", "b>d!", "b", "b" }).ToArray()));
			// 699 scored trials (targets of 3+ letters), 54 % right in the latest 50, and one too short to count.
			for (int i = 0; i < 13; i++)
				player.MiniLogs.SaveMiniLog(Log("Words:Short words 1", 2 - i / 7, 120000, Enumerable.Range(0, 50).Select(j => j % 5 == 0 ? "kala!" : "kala").ToArray()));
			// The 13 kala logs give 650 trials, each with every fifth one wrong; this newest log
			// adds 49 talo trials, 26 of them right, and "ka!" is too short to be scored, making
			// 699 scored trials.
			player.MiniLogs.SaveMiniLog(Log("Words:Short words 1", 0, 120000, Enumerable.Range(0, 49).Select(j => j < 26 ? "talo" : "talo!").Concat(new[] { "ka!" }).ToArray()));
			IPlayerStatsProvider stats = GameSettings.PlayerStatsProvider;
			stats.UpdatePlayerStatsIfRequired(player, ok => Assert.True(ok), false);
			Assert.Equal(2, player.progressOverview.GetVaryingInt(EkapeliAlkuPlayerStatsProvider.KEY_KNOWN_LETTERS, 0));
			// The latest 50 scored trials are the 49 talo ones plus the last kala trial of the
			// newest kala log, where j = 49 is right: 27 of 50 gives 0.54.
			Assert.Equal(0.54f, player.progressOverview.GetVaryingFloat(EkapeliAlkuPlayerStatsProvider.KEY_READING_LEVEL, 0f), 3);
			// The expected 4f / 2f equals the four letters of each target over the 2 second
			// selectable time that Log gives every trial.
			Assert.Equal(4f / 2f, player.progressOverview.GetVaryingFloat(EkapeliAlkuPlayerStatsProvider.KEY_READING_SPEED, 0f), 3);
			// At 699 scored trials there is no low reading alert yet, although 54 % is low.
			Assert.Null(player.Alerts.GetAlert("lowReadingLevel"));
			Assert.Equal("b", player.Alerts.GetAlert("letterMistakesLower").GetAlertText("{0}"));

			// One wrong talo makes 700 scored trials; the latest 50 are this one and the 49 talo
			// trials, 26 of 50, which is 52 %, and this is now a high alert.
			player.MiniLogs.SaveMiniLog(Log("Words:Short words 1", 0, 120000, "talo!"));
			stats.UpdatePlayerStatsIfRequired(player, ok => Assert.True(ok), false);
			Assert.Equal(PlayerAlertLevel.HighAlert, player.Alerts.GetAlert("lowReadingLevel").AlertLevel);
			Assert.Equal(new[] { "Knowledge", "Letters known", null, "Reading level", null, "Reading speed", null },
				stats.GetBasicStatRows(player).Select(r => r.label));
			// Two letters known out of the 23 that the provider counts.
			Assert.Equal("2/23", stats.GetBasicStatRows(player)[1].value);
			List<PlayerManagerExpandedElement.AlertRow> alerts = stats.GetAlertRows(player);
			// The alert texts put a non-breaking space before "%", so it is replaced before
			// comparing.
			Assert.Equal("Low reading level: 52 %", alerts[0].text.Replace('\u00a0', ' '));
			Assert.IsType<PlayerManagerExpandedElement.CustomAlertRow>(alerts[1]);
			Assert.StartsWith("Lower case letters wrong", alerts[1].tooltip);
		}

		[Fact]
		public void GGStatisticsGiveTotalsLevelsPlayedProgressAlertsAndRows()
		{
			Player player = NewPlayer(GameID.Card2);
			// Four logs 8 to 11 days old, each with 14 right and 6 wrong out of 20 trials and 6
			// minutes long; the first three are A I O and the last is U E S.
			for (int i = 0; i < 4; i++)
				player.MiniLogs.SaveMiniLog(Log(i < 3 ? "Letters:A I O" : "Letters:U E S", 8 + i, 6 * 60000, Times(14, "tuli").Concat(Times(6, "tuli!")).ToArray()));
			IPlayerStatsProvider stats = GameSettings.PlayerStatsProvider;
			stats.UpdatePlayerStatsIfRequired(player, ok => Assert.True(ok), false);
			ProgressOverview overview = player.progressOverview;
			// 4 × 20 trials in all, 4 × 14 right, which is 70 %.
			Assert.Equal(80, overview.GetVaryingInt("totalTrials", 0));
			Assert.Equal(56, overview.GetVaryingInt("correctTrials", 0));
			Assert.Equal(4, overview.GetVaryingInt(GGPlayerStatsProvider.KEY_LEVELS_PLAYED, 0));
			// Both levels passed at 70 % count, so the main progress is 2 out of all levels in the
			// loaded file.
			Assert.Equal(2f / GameLevels.Instance.Count, stats.GetPlayerMainProgress(player));
			Assert.Equal("Level progress 8.3%", stats.GetPlayerMainProgressText(player));
			Assert.Equal(new[] { "Progress|", "Correct answers|70.0%", "Levels played|4" }, stats.GetBasicStatRows(player).Select(r => r.label + "|" + r.value));
			// The alerts come from 70 % right, 6 minutes a level and 8 days since the newest log;
			// they are sorted so their order does not matter.
			Assert.Equal(new[] { "Few right answers: 70 %", "Levels take long: 6.0 minutes on average", "Not played for 8 days" },
				stats.GetAlertRows(player).Select(r => r.text.Replace('\u00a0', ' ')).OrderBy(t => t));
		}

		[Fact]
		public void StatsAreProcessedAgainOnANewVersionOrNewLogsOnlyAndTheCallbackRuns()
		{
			Player player = NewPlayer(GameID.Card2);
			IPlayerStatsProvider stats = GameSettings.PlayerStatsProvider;
			player.MiniLogs.SaveMiniLog(Log("Letters:A I O", 0, 1000, "a"));
			int calls = 0;
			// Each run sets totalTrials to -1 as a marker and returns it after the update, so -1
			// means the update skipped processing.
			Func<bool, int> run = force =>
			{
				player.progressOverview?.SetVaryingInt("totalTrials", -1);
				stats.UpdatePlayerStatsIfRequired(player, ok => calls++, force);
				return player.progressOverview.GetVaryingInt("totalTrials", 0);
			};
			// The first update processes the one log, giving 1.
			Assert.Equal(1, run(false));
			// With no new log nothing is processed and the marker stays.
			Assert.Equal(-1, run(false));
			// The wait gives the next log a later timestamp than the last processing.
			System.Threading.Thread.Sleep(1);
			player.MiniLogs.SaveMiniLog(Log("Letters:A I O", 0, 1000, "a"));
			Assert.Equal(2, run(false));
			// A different PlayerStatsVersion alone makes the next update process again.
			player.progressOverview.PlayerStatsVersion = 2;
			Assert.Equal(2, run(false));
			Assert.Equal(2, run(true));
			// The callback runs on each of the five updates, skipped ones included.
			Assert.Equal(5, calls);
		}

		private class Recorder : IPlayerDataListener
		{
			/// <summary>
			/// The number of trials after which OnPlayerDataProcessTrial returns false.
			/// </summary>
			public int stopAfter = int.MaxValue;
			public List<string> seen = new List<string>();
			public void OnPlayerDataProcessBegin(Player player) => seen.Add("begin");
			public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
			{
				seen.Add(trial.target);
				// seen.Count - 1 leaves out "begin": with stopAfter 2 the first trial gives 1 < 2,
				// true, and the second gives 2 < 2, false, which stops this listener.
				return seen.Count - 1 < stopAfter;
			}
			public void OnPlayerDataProcessEnd(Player player) => seen.Add("end");
		}

		[Fact]
		public void AListenerStopsEarlyAlonePlayersWithoutLogsSkipIgnoringListenersAndLogsComeNewestFirst()
		{
			Player player = NewPlayer();
			PlayerDataProcessor processor = new PlayerDataProcessor();
			Recorder all = new Recorder(), two = new Recorder { stopAfter = 2 }, ignoring = new Recorder();
			processor.AddListener(all);
			processor.AddListener(two);
			// This listener is skipped for a player without logs.
			processor.AddListener(ignoring, ignorePlayerDataIfEmpty: true);
			processor.ProcessPlayer(player);
			// Without logs the other listeners still get begin and end with no trials.
			Assert.Equal(new[] { "begin", "end" }, all.seen);
			Assert.Empty(ignoring.seen);

			player.MiniLogs.SaveMiniLog(Log("Letters:A I O", 1, 1000, "a", "b"));
			// Keeps the second log's save time apart from the first.
			System.Threading.Thread.Sleep(1);
			player.MiniLogs.SaveMiniLog(Log("Letters:A I O", 0, 1000, "c", "d"));
			all.seen.Clear();
			two.seen.Clear();
			processor.ProcessPlayer(player);
			// Logs come newest first, and within a log the trials come last first.
			Assert.Equal(new[] { "begin", "d", "c", "b", "a", "end" }, all.seen);
			// The early stop skips the remaining trials but still brings "end".
			Assert.Equal(new[] { "begin", "d", "c", "end" }, two.seen);
			// The ignoring listener now takes part: begin, the four trials and end.
			Assert.Equal(4, ignoring.seen.Count - 2);
		}

		private PlayerAlertLevel Alert(IPlayerDataListener processor, string key, params ProtoMiniLog[] logs)
		{
			// Each call uses a fresh player that has only these logs and only this listener.
			Player player = NewPlayer();
			foreach (ProtoMiniLog log in logs)
				player.MiniLogs.SaveMiniLog(log);
			PlayerDataProcessor run = new PlayerDataProcessor();
			run.AddListener(processor);
			run.ProcessPlayer(player);
			Alert alert = player.Alerts.GetAlert(key);
			// A missing alert counts as NoAlert.
			return alert == null ? PlayerAlertLevel.NoAlert : alert.AlertLevel;
		}

		[Fact]
		public void AlertProcessorsSetTheirAlertsAtTheirThresholds()
		{
			// 75 % right is fine, 74 % a medium alert; fewer than 50 answers never alert.
			Assert.Equal(PlayerAlertLevel.NoAlert, Alert(new OverallPercentageAlertProcessor(), "overallPercentage", Log("x", 0, 1, Times(75, "a").Concat(Times(25, "a!")).ToArray())));
			// 74 right out of 100 is below 75 %.
			Assert.Equal(PlayerAlertLevel.MediumAlert, Alert(new OverallPercentageAlertProcessor(), "overallPercentage", Log("x", 0, 1, Times(74, "a").Concat(Times(26, "a!")).ToArray())));
			// 49 answers, all wrong, still give no alert because fewer than 50 are counted.
			Assert.Equal(PlayerAlertLevel.NoAlert, Alert(new OverallPercentageAlertProcessor(), "overallPercentage", Log("x", 0, 1, Times(49, "a!"))));
			// 7 days without playing.
			Assert.Equal(PlayerAlertLevel.NoAlert, Alert(new LastPlayedAlertProcessor(), "lastPlayed", Log("x", 6.99, 1, "a")));
			Assert.Equal(PlayerAlertLevel.MediumAlert, Alert(new LastPlayedAlertProcessor(), "lastPlayed", Log("x", 7.01, 1, "a")));
			// 5 minutes a level on average.
			Assert.Equal(PlayerAlertLevel.NoAlert, Alert(new LevelTimeAlertProcessor(), "levelTime", Log("x", 0, 299999, "a"), Log("x", 0, 300000, "a"), Log("x", 0, 300000, "a")));
			Assert.Equal(PlayerAlertLevel.MediumAlert, Alert(new LevelTimeAlertProcessor(), "levelTime", Log("x", 0, 300000, "a"), Log("x", 0, 300000, "a"), Log("x", 0, 300000, "a")));
			// A letter form wrong in 30 % of its answers.
			string[] letters = { "B", "D" };
			// B wrong in 2 of 10 answers, 20 %, gives no alert; 3 of 10, 30 %, does.
			Assert.Equal(PlayerAlertLevel.NoAlert, Alert(new LetterMistakeAlertProcessor(letters), "letterMistakes", Log("x", 0, 1, Times(8, "B").Concat(Times(2, "B!")).ToArray())));
			Assert.Equal(PlayerAlertLevel.MediumAlert, Alert(new LetterMistakeAlertProcessor(letters), "letterMistakes", Log("x", 0, 1, Times(7, "B").Concat(Times(3, "B!")).ToArray())));
			// 5 % of the answers read backwards.
			Assert.Equal(PlayerAlertLevel.NoAlert, Alert(new ReverseReadingAlertProcessor(), "reverseReading", Log("x", 0, 1, Times(20, "ka").Concat(new[] { "ka>ak" }).ToArray())));
			Assert.Equal(PlayerAlertLevel.MediumAlert, Alert(new ReverseReadingAlertProcessor(), "reverseReading", Log("x", 0, 1, Times(19, "ka").Concat(new[] { "ka>ak" }).ToArray())));
			// 20 % of short and long sounds mixed up.
			Assert.Equal(PlayerAlertLevel.NoAlert, Alert(new AuditoryDurationAlertProcessor(), "auditoryDuration", Log("x", 0, 1, Times(17, "tuuli").Concat(Times(3, "tuuli>tuli")).ToArray())));
			Assert.Equal(PlayerAlertLevel.MediumAlert, Alert(new AuditoryDurationAlertProcessor(), "auditoryDuration", Log("x", 0, 1, Times(16, "tuuli").Concat(Times(4, "tuuli>tuli")).ToArray())));
		}
	}
}
