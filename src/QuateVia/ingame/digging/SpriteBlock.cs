using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// A block drawn with a sprite.
	/// </summary>
	public class SpriteBlock : Block
	{
		[SerializeField]
		private SpriteRenderer spriteRenderer;

		public SpriteRenderer CurrentRenderer
		{
			get { return spriteRenderer; }
		}
	}
}
