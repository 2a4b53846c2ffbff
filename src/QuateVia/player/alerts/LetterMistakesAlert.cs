namespace QuateVia.player.alerts
{
	/// <summary>
	/// The custom alert of LetterMistakeAlertProcessor, shown with its own row prefab;
	/// AdditionalInfo holds the letters, separated by spaces.
	/// </summary>
	public class LetterMistakesAlert : DetailedAlert
	{
		public override bool IsCustomAlert
		{
			get
			{
				return true;
			}
		}
	}
}
