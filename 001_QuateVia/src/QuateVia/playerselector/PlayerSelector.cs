using System;

namespace QuateVia.playerselector
{
	/// <summary>
	/// The module of the player selector scene, which lists the players to choose from.
	/// </summary>
	public class PlayerSelector : GameModule
	{
		/// <summary>
		/// True while loading the players must be waited for.
		/// </summary>
		public bool MustWaitForPlayerLoad()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Filters the listed players by the term and returns the number of matches.
		/// </summary>
		public int UpdateSearchTerm(string term, bool userInitiated)
		{
			throw new NotImplementedException();
		}
	}
}
