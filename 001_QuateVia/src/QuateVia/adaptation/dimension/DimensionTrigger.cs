namespace QuateVia.adaptation.dimension
{
	/// <summary>
	/// A named condition on the player's progress in one kind of content: it becomes enabled when
	/// the content reaches the ratio (or, with ratio -1, the count) and the required levels have
	/// been played. Limits and the player's progress refer to it by name.
	/// </summary>
	public class DimensionTrigger
	{
		public readonly string name;
		public readonly ContentType type;
		public readonly float ratio;
		public readonly int count;
		public readonly string[] requiredLevels;

		private DefaultDelegate triggerEnabledListeners;

		public DimensionTrigger(string name, ContentType type, float ratio, int count = -1, params string[] requiredLevels)
		{
			this.name = name;
			this.type = type;
			this.ratio = ratio;
			this.count = count;
			this.requiredLevels = requiredLevels;
		}

		/// <summary>
		/// Adds a listener called when the trigger becomes enabled.
		/// </summary>
		public void AddTriggerEnabledListener(DefaultDelegate listener)
		{
			triggerEnabledListeners += listener;
		}
	}
}
