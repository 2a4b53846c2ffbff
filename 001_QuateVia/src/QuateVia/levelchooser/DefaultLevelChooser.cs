namespace QuateVia.levelchooser
{
	/// <summary>
	/// The chooser of the editions that name none: it uses the streams of the level selection
	/// settings.
	/// </summary>
	public class DefaultLevelChooser : LevelChooser
	{
	}
}
