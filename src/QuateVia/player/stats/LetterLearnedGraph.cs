using System;
using System.Collections.Generic;
using QuateVia.adaptation;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.stats
{
	/// <summary>
	/// Records the letters a player has learned over time: a point for each day with answers on
	/// the letters, y the letters known at the day's end (by the knowledge rule of PlayerKnowledge,
	/// either case, from 4), z the answers that day.
	/// </summary>
	public class LetterLearnedGraph : IPlayerDataListener
	{
		private const string GRAPH_KEY = "letterLearnedGraph";

		private string[] letters;

		private List<KeyValuePair<DateTime, ProtoMiniLogTrial>> answers;

		public LetterLearnedGraph(string[] letters)
		{
			this.letters = letters;
		}

		/// <summary>
		/// The letters the player has learned over time, or null.
		/// </summary>
		public static GraphData GetGraphDataFromPlayer(Player player)
		{
			return player.progressOverview == null ? null : player.progressOverview.GetGraph(GRAPH_KEY);
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
			answers = new List<KeyValuePair<DateTime, ProtoMiniLogTrial>>();
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			if (trial.target != null && Array.IndexOf(letters, trial.target.ToUpperInvariant()) >= 0)
			{
				answers.Add(new KeyValuePair<DateTime, ProtoMiniLogTrial>(new DateTime(log.timestamp, DateTimeKind.Utc).Date, trial));
			}
			return true;
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			// The trials came newest first.
			answers.Reverse();
			Dictionary<string, float> knowledge = new Dictionary<string, float>();
			GraphData graph = new GraphData();
			graph.yMax = letters.Length;
			int dayStart = 0;
			for (int i = 0; i < answers.Count; i++)
			{
				float value;
				knowledge.TryGetValue(answers[i].Value.target, out value);
				knowledge[answers[i].Value.target] = PlayerKnowledge.Answered(value, answers[i].Value.answerWasCorrect);
				if (i == answers.Count - 1 || answers[i + 1].Key != answers[i].Key)
				{
					int known = 0;
					foreach (string letter in letters)
					{
						float lower, upper;
						knowledge.TryGetValue(letter.ToLowerInvariant(), out lower);
						knowledge.TryGetValue(letter.ToUpperInvariant(), out upper);
						known += Math.Max(lower, upper) >= PlayerKnowledge.DEFAULT_KNOWN_LIMIT ? 1 : 0;
					}
					graph.graphPoints.Add(new GraphData.GraphPoint { date = answers[i].Key, y = known, z = i + 1 - dayStart });
					graph.feedDate(answers[i].Key);
					dayStart = i + 1;
				}
			}
			player.progressOverview.SetGraph(GRAPH_KEY, graph);
		}
	}
}
