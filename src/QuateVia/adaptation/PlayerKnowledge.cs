using System.Collections.Generic;
using QuateVia.player;
using QuateVia.Protobuf.Logging;
using UnityEngine;

namespace QuateVia.adaptation
{
	/// <summary>
	/// What a player knows, by item, kept in the player's progress: each right answer on the item
	/// adds one to its score, each wrong one takes one away, within 0 to MAX_KNOWLEDGE.
	/// </summary>
	public static class PlayerKnowledge
	{
		/// <summary>
		/// The knowledge from which an item counts as known unless the progress sets another limit.
		/// </summary>
		public const float DEFAULT_KNOWN_LIMIT = 4f;

		public const float MAX_KNOWLEDGE = 10f;

		/// <summary>
		/// The knowledge score of the item (a letter); 4 or more counts as known.
		/// </summary>
		public static float GetItemKnowledge(Player player, string item)
		{
			if (player.progress == null)
			{
				player.LoadLocalPlayerProgress();
			}
			Dictionary<string, float> knowledge = player.progress.GetSetting<Dictionary<string, float>>(ProgressID.itemKnowledge, null);
			float value;
			if (knowledge != null && knowledge.TryGetValue(item, out value))
			{
				return value;
			}
			return 0f;
		}

		/// <summary>
		/// True when the item, in either case, has reached the player's knowledge limit.
		/// </summary>
		public static bool IsItemKnown(Player player, string item)
		{
			float knowledge = Mathf.Max(GetItemKnowledge(player, item.ToLowerInvariant()), GetItemKnowledge(player, item.ToUpperInvariant()));
			return knowledge >= player.progress.GetSetting(ProgressID.adaptationItemKnowledgeLimit, DEFAULT_KNOWN_LIMIT);
		}

		/// <summary>
		/// The knowledge after one more answer.
		/// </summary>
		public static float Answered(float knowledge, bool correct)
		{
			return Mathf.Clamp(knowledge + (correct ? 1f : -1f), 0f, MAX_KNOWLEDGE);
		}

		/// <summary>
		/// Updates the knowledge of the targets of a finished level's answers.
		/// </summary>
		public static void AddLevelLog(Player player, ProtoMiniLog log)
		{
			Dictionary<string, float> knowledge = player.progress.GetSetting(ProgressID.itemKnowledge, new Dictionary<string, float>());
			foreach (ProtoMiniLogTrial trial in log.trials)
			{
				if (trial.target != null)
				{
					float value;
					knowledge.TryGetValue(trial.target, out value);
					knowledge[trial.target] = Answered(value, trial.answerWasCorrect);
				}
			}
			player.progress.SetSetting(ProgressID.itemKnowledge, knowledge);
		}
	}
}
