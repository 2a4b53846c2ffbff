using System;
using System.Collections.Generic;

namespace QuateVia.ingame
{
	public static class ItemTextResizer
	{
		/// <summary>
		/// Gives the texts of all the objects one common font size, the smallest that auto-sizing
		/// gives any of them. The objects must be active.
		/// </summary>
		public static void NormalizeTextSize(IList<BaseTrialObject> objects)
		{
			float size = float.MaxValue;
			foreach (BaseTrialObject trialObject in objects)
			{
				trialObject.text.enableAutoSizing = true;
				trialObject.text.ForceMeshUpdate();
				size = Math.Min(size, trialObject.text.fontSize);
			}
			foreach (BaseTrialObject trialObject in objects)
			{
				trialObject.text.enableAutoSizing = false;
				trialObject.text.fontSize = size;
			}
		}
	}
}
