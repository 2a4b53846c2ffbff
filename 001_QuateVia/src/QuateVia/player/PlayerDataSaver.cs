using System;

namespace QuateVia.player
{
	/// <summary>
	/// Batches player saves; SaveToDisk writes the batch once.
	/// </summary>
	public class PlayerDataSaver
	{
		private static PlayerDataSaver instance;

		public static PlayerDataSaver Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayerDataSaver();
				}
				return instance;
			}
		}

		public void SaveToDisk()
		{
			throw new NotImplementedException();
		}
	}
}
