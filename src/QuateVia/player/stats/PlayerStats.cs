/*
 * Holds two stats providers that turn a player's logged trials into values stored on
 * progressOverview, then build rows for the player manager from those values. Each provider uses
 * the same sequence. OnPlayerDataProcessBegin resets the accumulators, OnPlayerDataProcessTrial is
 * called per trial, and OnPlayerDataProcessEnd writes the results and the provider's VERSION.
 * GetBasicStatRows returns null while the stored version is 0 or below, so nothing is shown before
 * the first full pass. GetAlertRows lists the player's non-custom alerts, ordered by level and
 * then recency. The first provider tracks known letters, reading level, reading speed and a low
 * reading level alert; GGPlayerStatsProvider counts trials and level progress.
 */
using QuateVia.player.alerts;
using System.Collections.Generic;
using UnityEngine;

namespace QuateVia.player.stats
{
    /// <summary>
    /// The letters passed to the constructor are the full set counted for known letters and shown
    /// as the denominator in the stat row.
    /// </summary>
    public class EkapeliAlkuPlayerStatsProvider : DefaultPlayerStatsProvider
    {
        /// <summary>
        /// These keys name varying values on progressOverview; the process methods write them and
        /// GetBasicStatRows reads them back.
        /// </summary>
        public const string KEY_KNOWN_LETTERS = "knownLetters";
        public const string KEY_READING_LEVEL = "readingLevel";
        public const string KEY_READING_SPEED = "readingSpeed";

        private const string ALERT_LOW_READING_LEVEL = "lowReadingLevel";

        private const int VERSION = 5;
        /// <summary>
        /// At least this many counted trials are needed before the low reading level alert is
        /// evaluated.
        /// </summary>
        private const int LOW_READING_LEVEL_ALERT_NUM_SAMPLES = 700;

        private ReadingLevelInfo readingLevelInfo;
        private ReadingSpeedInfo readingSpeedInfo;

        /// <summary>
        /// Counts every trial that reached the Update calls, even after both infos are done, so it
        /// keeps growing until the processing stop condition is met.
        /// </summary>
        private int lowReadingLevelAlertTrialsProcessed;

        private string[] letters;

        public EkapeliAlkuPlayerStatsProvider(string[] letters)
        {
            this.letters = letters;
        }

        protected override int CurrentStatsVersion
        {
            get
            {
                return VERSION;
            }
        }

        public override void OnPlayerDataProcessBegin(Player player)
        {
            ProgressOverview progress = player.progressOverview;
            int knownLetters = 0;
            foreach (string letter in letters)
            {
                // A letter counts as known if either case is known, e.g. lower 0.2 and upper 0.9
                // compare 0.9 against DEFAULT_KNOWN_LIMIT.
                float knowledgeLower = QuateVia.adaptation.PlayerKnowledge.GetItemKnowledge(player, letter.ToLowerInvariant());
                float knowledgeUpper = QuateVia.adaptation.PlayerKnowledge.GetItemKnowledge(player, letter.ToUpperInvariant());
                float knowledge = Mathf.Max(knowledgeLower, knowledgeUpper);
                if (knowledge >= QuateVia.adaptation.PlayerKnowledge.DEFAULT_KNOWN_LIMIT)
                {
                    knownLetters++;
                }
            }
            progress.SetVaryingInt(KEY_KNOWN_LETTERS, knownLetters);

            // The infos are reset here because OnPlayerDataProcessTrial calls Update on them;
            // reusing the old values would mix in the previous pass.
            readingLevelInfo = new ReadingLevelInfo();
            readingSpeedInfo = new ReadingSpeedInfo();
            lowReadingLevelAlertTrialsProcessed = 0;
        }

        public override bool OnPlayerDataProcessTrial(Player player, Protobuf.Logging.ProtoMiniLogTrial trial, Protobuf.Logging.ProtoMiniLog log)
        {
            // Returns false only after both infos are done and more than 700 trials are counted,
            // i.e. from the 702nd counted trial; End needs only 700 for the alert.
            if (readingLevelInfo.done && readingSpeedInfo.done && lowReadingLevelAlertTrialsProcessed > LOW_READING_LEVEL_ALERT_NUM_SAMPLES)
            {
                return false;
            }
            // Don't score trials where target is just one or two letters. These may be from
            // tutorial levels so they shouldn't count for reading speed/level.
            if (trial.target == null || trial.target.Length < 3)
            {
                return true;
            }

            readingLevelInfo.Update(trial);
            readingSpeedInfo.Update(trial);

            // Only trials with a target of three or more letters reach this line, so skipped short
            // targets never count toward the alert sample.
            lowReadingLevelAlertTrialsProcessed++;

            return true;
        }

        public override void OnPlayerDataProcessEnd(Player player)
        {
            ProgressOverview progress = player.progressOverview;
            progress.PlayerStatsVersion = VERSION;

            // The level reflects the first 50 counted trials in processing order.
            float readingLevel = readingLevelInfo.ComputeReadingLevel();
            progress.SetVaryingFloat(KEY_READING_LEVEL, readingLevel);

            float readingSpeed = readingSpeedInfo.ComputeReadingSpeed();
            progress.SetVaryingFloat(KEY_READING_SPEED, readingSpeed);

            // The old alert is removed first, so a player who improved, or who has too few
            // samples, ends with no stale alert.
            player.Alerts.RemoveAlert(ALERT_LOW_READING_LEVEL);
            if (lowReadingLevelAlertTrialsProcessed >= LOW_READING_LEVEL_ALERT_NUM_SAMPLES)
            {
                PlayerAlertLevel alertLevel = PlayerAlertLevel.NoAlert;
                // Levels below 0.55 raise a high alert and levels from 0.55 up to 0.65 raise a
                // medium alert. For example, 30 correct of 50 gives 0.6 and a medium alert.
                if (readingLevel < 0.55f)
                {
                    alertLevel = PlayerAlertLevel.HighAlert;
                }
                else if (readingLevel < 0.65f)
                {
                    alertLevel = PlayerAlertLevel.MediumAlert;
                }
                if (alertLevel != PlayerAlertLevel.NoAlert)
                {
                    DetailedAlert alert = new DetailedAlert();
                    alert.AlertLevel = alertLevel;
                    // P0 shows the level as a whole percentage in the current culture, e.g. 0.6
                    // becomes 60 with a percent sign.
                    alert.AdditionalInfo = string.Format("{0:P0}", readingLevel);
                    player.Alerts.SetAlert(ALERT_LOW_READING_LEVEL, alert);
                }
            }
        }

        public override List<PlayerManagerExpandedElement.BasicStatRow> GetBasicStatRows(Player player)
        {
            // A version of 0 or below means the process methods have not yet stored stats for this
            // player.
            if (player.progressOverview.PlayerStatsVersion <= 0)
            {
                return null;
            }

            //Evaluate general knowledge information
            List<PlayerManagerExpandedElement.BasicStatRow> knowledgeRows = new List<PlayerManagerExpandedElement.BasicStatRow>();
            int knownLetters = player.progressOverview.GetVaryingInt(KEY_KNOWN_LETTERS, 0);
            float readingLevel = player.progressOverview.GetVaryingFloat(KEY_READING_LEVEL, 0f);
            float readingSpeed = player.progressOverview.GetVaryingFloat(KEY_READING_SPEED, 0f);
            // The stored speed is letters per unit of trialSelectableTime; it is multiplied by 60
            // to give the per-minute figure shown.
            float readingSpeedPerMinute = readingSpeed * 60;

            // The header row appears only when at least one of the three values would produce a
            // row beneath it.
            if (knownLetters > 0 || readingLevel > 0 || readingSpeedPerMinute > 0)
            {
                knowledgeRows.Add(new PlayerManagerExpandedElement.BasicStatRow(Language.Get("playerManager_knowledge"), null, null));
            }
            if (knownLetters > 0)
            {
                // Shown as known over total, e.g. 12 known of 29 letters gives "12/29".
                knowledgeRows.Add(new PlayerManagerExpandedElement.BasicStatRow(Language.Get("playerManager_knowledgeLetters"), string.Format("{0}/{1}", knownLetters, letters.Length), null));
            }

            GraphData lettersLearned = LetterLearnedGraph.GetGraphDataFromPlayer(player);
            // A graph needs at least two points to draw, so shorter series are left out.
            if(lettersLearned != null && lettersLearned.graphPoints.Count >= 2)
            {
                // Every graph here gets the same fixed z range of 1 to 600 and the
                // "LetterLearningGraph" row type.
                lettersLearned.zMin = 1;
                lettersLearned.zMax = 600;
                lettersLearned.yName = Language.Get("playerManager_lettersLearned");
                knowledgeRows.Add(new PlayerManagerExpandedElement.GraphRow("LetterLearningGraph", lettersLearned));
            }

            if(readingLevel > 0)
            {
                knowledgeRows.Add(new PlayerManagerExpandedElement.BasicStatRow(
                    Language.Get("playerManager_knowledgeReadingLevel"),
                    string.Format(Language.Get("playerManager_knowledgeReadingLevelUnit"), readingLevel),
                    null));

                GraphData graphData = ReadingLevelGraph.GetReadingGraphDataFromPlayer(player);
                if (graphData != null && graphData.graphPoints.Count >= 2)
                {
                    graphData.zMin = 1;
                    graphData.zMax = 600;
                    knowledgeRows.Add(new PlayerManagerExpandedElement.GraphRow("LetterLearningGraph", graphData));
                }
            }

            if(readingSpeedPerMinute > 0)
            {
                knowledgeRows.Add(new PlayerManagerExpandedElement.BasicStatRow(
                    Language.Get("playerManager_knowledgeReadingSpeed"),
                    string.Format(Language.Get("playerManager_readingSpeedUnit"), readingSpeedPerMinute),
                    null));

                // The speed graph comes from ReadingLevelGraph too, via its speed accessor, and
                // gets its own y label.
                GraphData graphData = ReadingLevelGraph.GetSpeedGraphDataFromPlayer(player);
                if (graphData != null && graphData.graphPoints.Count >= 2)
                {
                    graphData.zMin = 1;
                    graphData.zMax = 600;
                    graphData.yName = Language.Get("playerManager_readingSpeedUnit");
                    knowledgeRows.Add(new PlayerManagerExpandedElement.GraphRow("LetterLearningGraph", graphData));
                }
            }

            return knowledgeRows;
        }

        public override List<PlayerManagerExpandedElement.AlertRow> GetAlertRows(Player player)
        {
            if (!player.Alerts.HasAlerts)
            {
                return null;
            }

            //Evaluate general alert information
            List<PlayerManagerExpandedElement.AlertRow> alertRows = new List<PlayerManagerExpandedElement.AlertRow>();
            List<KeyValuePair<string, Alert>> alerts = player.Alerts.GetAlertsAsList();
            for (int i = 0; i < alerts.Count; i++)
            {
                Alert alert = alerts[i].Value;
                // Custom alerts cannot be rendered as plain text rows; the letter mistake ones are
                // added after the loop instead.
                if (alert == null || alert.IsCustomAlert)
                {
                    continue;
                }

                // The localized base text is looked up by prefixing the alert's key, then passed
                // to the alert to build its text.
                string alertText = alert.GetAlertText(Language.Get("playerManager_alert_" + alerts[i].Key));
                string tooltipText = PlayerAlerts.GetAlertTooltip(alerts[i].Key, alert);

                alertRows.Add(new PlayerManagerExpandedElement.AlertRow(alertText, alert.AlertLevel, alert.Timestamp, tooltipText));
            }
            // Both letter mistake variants are appended before sorting, so they take part in the
            // same ordering as the text alerts.
            HandleLetterMistakesAlert(
                alertRows,
                player.Alerts.GetAlert("letterMistakesLower"),
                "letterMistakesLower");
            HandleLetterMistakesAlert(
                alertRows,
                player.Alerts.GetAlert("letterMistakes"),
                "letterMistakes");

            // Rows are sorted by alert level, highest first, and ties by timestamp, newest first.
            alertRows.Sort((a, b) =>
            {
                if (a.alertLevel == b.alertLevel)
                {
                    // The most recent alert is "first"
                    return -a.timestamp.CompareTo(b.timestamp);
                }
                // The highest alert is "first" (they should have highest time anyway)
                return -a.alertLevel.CompareTo(b.alertLevel);
            });

            return alertRows;
        }

        /// <summary>
        /// Adds a CustomAlertRow only when the alert exists, is marked custom and is a
        /// LetterMistakesAlert; in every other case the list is unchanged.
        /// </summary>
        private static void HandleLetterMistakesAlert(List<PlayerManagerExpandedElement.AlertRow> alertRows, Alert customAlert, string alertID)
        {
            if (customAlert != null)
            {
                if (!customAlert.IsCustomAlert)
                {
                    // LetterMistakes alert should be a custom alert. Custom alerts can't just
                    // be added as text alerts to rows.
                    return;
                }
                LetterMistakesAlert letterMistakesAlert = customAlert as LetterMistakesAlert;
                if (letterMistakesAlert != null)
                {
                    string alertTooltip = PlayerAlerts.GetAlertTooltip(alertID, customAlert);
                    alertRows.Add(new PlayerManagerExpandedElement.CustomAlertRow(letterMistakesAlert, "LetterMistakesAlert", alertTooltip));
                }
            }
        }

        /// <summary>
        /// This is a mutable struct, so Update must be called on the field itself; calling it on a
        /// copy would lose the counts.
        /// </summary>
        private struct ReadingLevelInfo
        {
            private const int NUM_SAMPLES = 50;

            private int correctAnswers;
            private int trialsProcessed;
            public bool done;

            internal void Update(Protobuf.Logging.ProtoMiniLogTrial trial)
            {
                if (done)
                {
                    return;
                }

                if (trial.answerWasCorrect)
                {
                    correctAnswers++;
                }

                // The increment happens before the comparison, so done becomes true on the 50th
                // update and later trials are ignored.
                if (++trialsProcessed >= NUM_SAMPLES)
                {
                    done = true;
                }
            }

            internal float ComputeReadingLevel()
            {
                // Dividing by NUM_SAMPLES rather than trialsProcessed means a short history lowers
                // the level, e.g. 20 correct of 20 trials gives 0.4. Clamp01 keeps the result
                // between 0 and 1.
                return Mathf.Clamp01((float)correctAnswers / NUM_SAMPLES);
            }
        }

        /// <summary>
        /// A mutable struct like ReadingLevelInfo; it averages over correct answers only.
        /// </summary>
        private struct ReadingSpeedInfo
        {
            private const int NUM_SAMPLES = 100;

            private float totalTime;
            private int totalLetters;

            private int trialsProcessed;
            public bool done;

            internal void Update(Protobuf.Logging.ProtoMiniLogTrial trial)
            {
                if (done)
                {
                    return;
                }

                // Wrong answers neither add time nor count toward the 100 samples.
                if (!trial.answerWasCorrect)
                {
                    return;
                }

                // The caller filters out null targets and targets shorter than three letters
                // before Update is called, so Length is safe here.
                totalLetters += trial.target.Length;

                totalTime += trial.trialSelectableTime;

                if (++trialsProcessed >= NUM_SAMPLES)
                {
                    done = true;
                }
            }

            internal float ComputeReadingSpeed()
            {
                if (trialsProcessed <= 10)
                {
                    return 0;
                }
                // For example, 250 letters over a total time of 125 give 2.0. With 10 or fewer
                // samples the method returns 0, and GetBasicStatRows then hides the speed row.
                return totalLetters / totalTime;
            }
        }
    }

    /// <summary>
    /// Counts all trials, records level progress from the player's played levels, and reports that
    /// progress as the main progress value.
    /// </summary>
    public class GGPlayerStatsProvider : DefaultPlayerStatsProvider
    {
        public const string KEY_LEVELS_PROGRESS = "levelsProgress";
        public const string KEY_LEVELS_PLAYED = "levelsPlayed";

        private const int VERSION = 3;

        private int totalTrials;
        private int correctTrials;

        public GGPlayerStatsProvider()
        {
        }

        protected override int CurrentStatsVersion
        {
            get
            {
                return VERSION;
            }
        }

        public override void OnPlayerDataProcessBegin(Player player)
        {
            totalTrials = 0;
            correctTrials = 0;

            // Alerts are cleared at the start of each pass; this provider never adds alerts
            // itself.
            if (player.Alerts != null)
            {
                player.Alerts.Clear();
            }
        }

        /// <summary>
        /// Every trial is counted, and returning true never asks to stop early.
        /// </summary>
        public override bool OnPlayerDataProcessTrial(Player player, Protobuf.Logging.ProtoMiniLogTrial trial, Protobuf.Logging.ProtoMiniLog log)
        {
            if (trial.answerWasCorrect)
            {
                correctTrials++;
            }
            totalTrials++;

            return true;
        }

        public override void OnPlayerDataProcessEnd(Player player)
        {
            ProgressOverview progress = player.progressOverview;
            progress.PlayerStatsVersion = VERSION;

            // These literal keys are written here but not read anywhere in this code.
            progress.SetVaryingInt("totalTrials", totalTrials);
            progress.SetVaryingInt("correctTrials", correctTrials);

            if (player.playedLevels == null)
            {
                // playedLevels not properly loaded. Eg. This process is run when most
                // recent data is from server, and the local data hasn't been updated with
                // that information. 
                Debug.Log("Loading local player progress to access played levels");
                player.LoadLocalPlayerProgress();
            }
            // playedLevels must be non-null here; the branch above loads it when it was missing.
            progress.SetVaryingInt(KEY_LEVELS_PLAYED, player.playedLevels.GetTimesTriedAllLevels());
            // The stored fraction is what GetPlayerMainProgress and GetPlayerMainProgressText read
            // back.
            progress.SetVaryingFloat(KEY_LEVELS_PROGRESS, player.playedLevels.GetPassedPercentage(QuateVia.levels.GameLevels.Instance));
        }

        public override List<PlayerManagerExpandedElement.BasicStatRow> GetBasicStatRows(Player player)
        {
            if (player.progressOverview.PlayerStatsVersion <= 0)
            {
                return null;
            }

            //Evaluate general progress information
            List<PlayerManagerExpandedElement.BasicStatRow> progressRows = new List<PlayerManagerExpandedElement.BasicStatRow>();
            progressRows.Add(new PlayerManagerExpandedElement.BasicStatRow(Language.Get("playerManager_progress"), null, null));
            // The percentage comes from progressOverview.totalCorrectPercentage, not from the
            // counts stored above; for example, 0.875 shows as "87.5%".
            progressRows.Add(new PlayerManagerExpandedElement.BasicStatRow(Language.Get("playerManager_totalCorrect"), string.Format("{0:0.0}%", (player.progressOverview.totalCorrectPercentage * 100f)), null));
            progressRows.Add(new PlayerManagerExpandedElement.BasicStatRow(Language.Get("playerManager_levelsPlayed"), player.progressOverview.GetVaryingInt(KEY_LEVELS_PLAYED, 0).ToString(), null));
            
            return progressRows;
        }

        public override List<PlayerManagerExpandedElement.AlertRow> GetAlertRows(Player player)
        {
            if(!player.Alerts.HasAlerts)
            {
                return null;
            }

            //Evaluate general alert information
            List<PlayerManagerExpandedElement.AlertRow> alertRows = new List<PlayerManagerExpandedElement.AlertRow>();
            List<KeyValuePair<string, Alert>> alerts = player.Alerts.GetAlertsAsList();
            for (int i = 0; i < alerts.Count; i++)
            {
                Alert alert = alerts[i].Value;
                if (alert == null || alert.IsCustomAlert)
                {
                    continue;
                }

                string alertText = alert.GetAlertText(Language.Get("playerManager_alert_" + alerts[i].Key));
                string tooltipText = PlayerAlerts.GetAlertTooltip(alerts[i].Key, alert);

                alertRows.Add(new PlayerManagerExpandedElement.AlertRow(alertText, alert.AlertLevel, alert.Timestamp, tooltipText));
            }

            // Uses the same ordering as the other provider: highest level first, then newest.
            alertRows.Sort((a, b) =>
            {
                if (a.alertLevel == b.alertLevel)
                {
                    // The most recent alert is "first"
                    return -a.timestamp.CompareTo(b.timestamp);
                }
                // The highest alert is "first" (they should have highest time anyway)
                return -a.alertLevel.CompareTo(b.alertLevel);
            });

            return alertRows;
        }

        public override bool SupportsPlayerMainProgress()
        {
            return true;
        }

        public override float GetPlayerMainProgress(Player player)
        {
            return player.progressOverview.GetVaryingFloat(KEY_LEVELS_PROGRESS, 0f);
        }

        public override string GetPlayerMainProgressText(Player player)
        {
            float levelsProgress = player.progressOverview.GetVaryingFloat(KEY_LEVELS_PROGRESS, 0f);
            // The fraction is shown with one decimal, e.g. 0.42 appears as 42.0 followed by a
            // percent sign.
            return string.Format("{0} {1:0.0}%", Language.Get("playerManager_levelProgress"), levelsProgress * 100f);
        }
    }
}
