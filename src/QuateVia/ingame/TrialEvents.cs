using System;

namespace QuateVia.ingame
{
	/// <summary>
	/// Events of the trial state machine.
	/// </summary>
	public class TrialEvents
	{
		/// <summary>
		/// Raised each time a trial becomes active.
		/// </summary>
		public event Action TrialActiveEvent;

		internal void OnTrialActive()
		{
			if (TrialActiveEvent != null)
			{
				TrialActiveEvent();
			}
		}
	}
}
