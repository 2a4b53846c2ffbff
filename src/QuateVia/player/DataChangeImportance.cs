namespace QuateVia.player
{
	/// <summary>
	/// How important a change to a player's progress is.
	/// </summary>
	public enum DataChangeImportance
	{
		Normal
	}
}
