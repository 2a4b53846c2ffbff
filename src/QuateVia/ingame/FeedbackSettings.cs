using System;

namespace QuateVia.ingame
{
	/// <summary>
	/// How a trial game gives feedback on answers.
	/// </summary>
	[Serializable]
	public class FeedbackSettings
	{
		/// <summary>
		/// Replays the trial instruction after a wrong answer.
		/// </summary>
		public bool repeatSoundAfterWrong;
	}
}
