namespace QuateVia.player
{
	/// <summary>
	/// A player's gender. It goes on the wire as one byte.
	/// </summary>
	public enum Gender : byte
	{
	}
}
