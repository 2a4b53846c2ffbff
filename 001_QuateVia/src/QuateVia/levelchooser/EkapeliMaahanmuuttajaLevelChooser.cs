namespace QuateVia.levelchooser
{
	/// <summary>
	/// Chooser with one practice stream and one stream of story rewards.
	/// </summary>
	public class EkapeliMaahanmuuttajaLevelChooser : LevelChooser
	{
		public readonly string practiceStream;
		public readonly string rewardStream;

		public EkapeliMaahanmuuttajaLevelChooser(string practiceStream, string rewardStream)
		{
			this.practiceStream = practiceStream;
			this.rewardStream = rewardStream;
		}
	}
}
