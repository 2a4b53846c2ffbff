namespace QuateVia.game
{
	/// <summary>
	/// The automatic instructor that says the instructions; None when there is no instructor.
	/// </summary>
	public enum InstructorType
	{
		None,
		Starling,
		Pelican
	}
}
