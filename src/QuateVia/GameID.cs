namespace QuateVia
{
	/// <summary>
	/// The edition of the game. GameSettings.LoadSettings picks the settings by it.
	/// </summary>
	public enum GameID
	{
		KirjaintenAanne,
		Card,
		EkapeliMaahanmuuttaja,
		Card2,
		Quatevia_KISU_Demo,
		EkapeliAlkuMaahanmuuttaja,
		DimensionDemo,
		MeetFrequencies_1,
		MeetFrequenciesKISU_1,
		MeetFrequencies_evaluationVersion,
		Demo_evaluationVersion,
		He_Sentence_Forming,
		MorningCircle
	}
}
