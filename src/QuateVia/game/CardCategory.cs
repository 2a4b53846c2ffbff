using System;

namespace QuateVia.game
{
	/// <summary>
	/// Categories of the cards of the card game, as flags.
	/// </summary>
	[Flags]
	public enum CardCategory
	{
		Ammatit = 1 << 0,
		Aakkoset = 1 << 1
	}
}
