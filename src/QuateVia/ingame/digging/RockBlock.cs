namespace QuateVia.ingame.digging
{
	/// <summary>
	/// A rock, hidden in the ground until the avatar hits it.
	/// </summary>
	public class RockBlock : DiggableBlock
	{
		public bool IsVisible
		{
			set { CurrentRenderer.enabled = value; }
		}
	}
}
