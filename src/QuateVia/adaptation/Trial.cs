using System.Collections.Generic;

namespace QuateVia.adaptation
{
	/// <summary>
	/// One trial of a level: its items in content order, a stable name and its instruction sound.
	/// </summary>
	public class Trial
	{
		/// <summary>
		/// Stays the same across sessions; progress is stored under it.
		/// </summary>
		public string trialName;

		public List<TrialItem> Items { get; set; }

		/// <summary>
		/// Resource path of the trial's instruction sound, or null when it has none.
		/// </summary>
		public string instructionSound;

		public Trial()
		{
			Items = new List<TrialItem>();
		}

		public bool HasInstructions()
		{
			return !string.IsNullOrEmpty(instructionSound);
		}
	}
}
