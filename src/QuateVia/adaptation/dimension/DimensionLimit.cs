namespace QuateVia.adaptation.dimension
{
	/// <summary>
	/// Holds the content of one kind at the limit until all the named triggers are enabled.
	/// </summary>
	public class DimensionLimit
	{
		public readonly ContentType type;
		public readonly int limit;
		public readonly string[] triggerNames;

		public DimensionLimit(ContentType type, int limit, params string[] triggerNames)
		{
			this.type = type;
			this.limit = limit;
			this.triggerNames = triggerNames;
		}
	}
}
