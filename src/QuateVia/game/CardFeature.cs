using System;

namespace QuateVia.game
{
	/// <summary>
	/// Features of the card game, as flags.
	/// </summary>
	[Flags]
	public enum CardFeature
	{
	}
}
