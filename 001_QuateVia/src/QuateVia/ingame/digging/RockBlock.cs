using System;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// A rock, shown when the avatar hits it.
	/// </summary>
	public class RockBlock : DiggableBlock
	{
		public bool IsVisible
		{
			set { throw new NotImplementedException(); }
		}
	}
}
