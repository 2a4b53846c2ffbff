namespace QuateVia.adaptation
{
	/// <summary>
	/// The content a player practises; Automatic lets the adaptation choose.
	/// </summary>
	public enum ReadingLevelSetting
	{
		Automatic,
		Letters,
		Words,
		AuditoryDuration,
		Fluency
	}
}
