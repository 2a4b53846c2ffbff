namespace QuateVia.player.alerts
{
	/// <summary>
	/// Alert levels in ascending order of severity; callers compare and sort by these values.
	/// </summary>
	public enum PlayerAlertLevel
	{
		NoAlert,
		LowAlert,
		MediumAlert,
		HighAlert
	}
}
