namespace QuateVia.adaptation.dimension
{
	/// <summary>
	/// What a content item requires of the player before it is used.
	/// </summary>
	public enum RequirementType
	{
		/// <summary>
		/// The player knows the characters of the item.
		/// </summary>
		knowsCharacters
	}
}
