using System;
using System.Collections.Generic;

namespace QuateVia.ingame
{
	public static class ItemTextResizer
	{
		/// <summary>
		/// Gives the texts of all the objects one common font size. The objects must be active.
		/// </summary>
		public static void NormalizeTextSize(IList<BaseTrialObject> objects)
		{
			throw new NotImplementedException();
		}
	}
}
