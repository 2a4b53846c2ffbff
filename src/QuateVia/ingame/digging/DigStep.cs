namespace QuateVia.ingame.digging
{
	/// <summary>
	/// Direction of one dig or walk step.
	/// </summary>
	public enum DigStep
	{
		Down,
		Left,
		Right,
	}
}
