namespace QuateVia.ingame.freestyleforming
{
	/// <summary>
	/// Remembers which answers of a freestyle trial the player has found.
	/// </summary>
	public interface IFreestyleItemKnownCheck
	{
		bool IsKnown(string trialName, string itemName);

		void SetKnown(string trialName, string itemName, bool known);
	}
}
