namespace QuateVia.adaptation.dimension
{
	/// <summary>
	/// The kinds of content, each an adaptation dimension.
	/// </summary>
	public enum ContentType
	{
		Letters,
		Syllables,
		Words
	}
}
