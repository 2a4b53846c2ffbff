using System.Collections.Generic;
using QuateVia.levels;
using QuateVia.player;

namespace QuateVia.adaptation.dimension
{
	/// <summary>
	/// The adaptation dimensions of an edition: which content kinds unlock when (triggers and
	/// limits), and the least chance each active kind keeps.
	/// </summary>
	public class DimensionSettings
	{
		public RequirementType generalDimensionContentRequirement;

		public bool generalDimensionShowLearnedLetters;

		/// <summary>
		/// The knowledge ratio up to which only letters are used.
		/// </summary>
		public float generalDimensionLettersOnlyLimit;

		public readonly List<DimensionTrigger> triggers = new List<DimensionTrigger>();

		public readonly List<DimensionLimit> limits = new List<DimensionLimit>();

		public readonly Dictionary<ContentType, float> minContentChances = new Dictionary<ContentType, float>();

		/// <summary>
		/// Content of the kind keeps at least this chance once its dimension is active.
		/// </summary>
		public void SetMinContentChance(ContentType type, float chance)
		{
			minContentChances[type] = chance;
		}

		public void AddDimensionTrigger(DimensionTrigger trigger)
		{
			triggers.Add(trigger);
		}

		public void AddDimensionLimit(DimensionLimit limit)
		{
			limits.Add(limit);
		}

		/// <summary>
		/// Checks the triggers against the player's progress, in the order they were added, and
		/// enables each one that is reached (see DimensionTrigger.Check); for the trial games to
		/// call at a level's end. The listeners act on PlayerHandler.CurrentPlayer.
		/// </summary>
		public void CheckDimensionTriggers(Player player)
		{
			GameLevels levels = GameLevels.ForPlayer(player);
			foreach (DimensionTrigger trigger in triggers)
			{
				trigger.Check(player, levels);
			}
		}
	}
}
