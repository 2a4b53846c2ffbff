namespace QuateVia.adaptation
{
	/// <summary>
	/// Kind of a content item; written in content as itemType="MODEL".
	/// </summary>
	public enum ItemType
	{
		/// <summary>
		/// An ordinary item, used when the content gives no itemType.
		/// </summary>
		NORMAL,
		MODEL,
	}

	/// <summary>
	/// One content item of a trial, as read from the level content.
	/// </summary>
	public class TrialItem
	{
		public ItemType itemType;

		/// <summary>
		/// Display text, possibly with markup.
		/// </summary>
		public string RichText { get; set; }

		/// <summary>
		/// Text without markup.
		/// </summary>
		public string PlainText { get; set; }

		public ItemSound FirstItemSound { get; set; }

		/// <summary>
		/// Position of the item in its content line before any shuffling.
		/// </summary>
		public int originalIndex;

		/// <summary>
		/// Marks the correct answer; written in content as target="true".
		/// </summary>
		public bool target;
	}
}
