using System;
using QuateVia.player;

namespace QuateVia.adaptation
{
	/// <summary>
	/// What a player knows, by item.
	/// </summary>
	public static class PlayerKnowledge
	{
		/// <summary>
		/// The knowledge score of the item (a letter); 4 or more counts as known.
		/// </summary>
		public static float GetItemKnowledge(Player player, string item)
		{
			throw new NotImplementedException();
		}
	}
}
