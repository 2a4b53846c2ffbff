namespace QuateVia.levelchooser
{
	/// <summary>
	/// Chooser of the dimension editions, which start with a pre-assessment.
	/// </summary>
	public class GeneralDimensionLevelChooser : LevelChooser
	{
		public string preAssessmentStreamName;
	}
}
