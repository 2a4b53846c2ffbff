namespace QuateVia.ingame.digging
{
	/// <summary>
	/// The background of a block cell; once dug it can be walked through.
	/// </summary>
	public class BackgroundBlock : Block
	{
		public bool IsDigged { get; set; }
	}
}
