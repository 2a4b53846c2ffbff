using System;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// A block that is dug away. Once marked dug, its digging is shown as the progress goes from 0
	/// to 1.
	/// </summary>
	public class DiggableBlock : SpriteBlock
	{
		public bool IsDigged { get; set; }

		public DigStep DiggingDirection { get; set; }

		/// <summary>
		/// 0 at the start of the digging, 1 at its end.
		/// </summary>
		public float DiggingProgress
		{
			set { throw new NotImplementedException(); }
		}
	}
}
