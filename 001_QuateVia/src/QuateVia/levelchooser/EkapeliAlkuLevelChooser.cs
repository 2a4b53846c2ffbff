namespace QuateVia.levelchooser
{
	/// <summary>
	/// Chooser over several level streams, in the given order.
	/// </summary>
	public class EkapeliAlkuLevelChooser : LevelChooser
	{
		public readonly string[] streams;

		public EkapeliAlkuLevelChooser(params string[] streams)
		{
			this.streams = streams;
		}
	}
}
