namespace QuateVia.player.alerts
{
	/// <summary>
	/// The custom alert of LetterMistakeAlertProcessor, shown with its own row prefab.
	/// </summary>
	public class LetterMistakesAlert : Alert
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
