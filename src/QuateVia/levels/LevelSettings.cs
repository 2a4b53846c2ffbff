/*
 * Groups a level's trial, instruction and adaptation settings, each created up front so the level
 * list's reader can fill them directly.
 */
using QuateVia.adaptation;

namespace QuateVia.levels
{
	/// <summary>
	/// Settings of one level.
	/// </summary>
	public class LevelSettings
	{
		public TrialSettings trialSettings = new TrialSettings();

		public InstructionSettings instructionSettings = new InstructionSettings();

		public AdaptationSettings adaptationSettings = new AdaptationSettings();
	}
}
