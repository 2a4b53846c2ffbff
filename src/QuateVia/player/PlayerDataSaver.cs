using System.Collections.Generic;

namespace QuateVia.player
{
	/// <summary>
	/// Batches the saves of changed player progress: a change is written at the end of the frame
	/// it was made in, or when SaveToDisk is called first, and each progress once.
	/// </summary>
	public class PlayerDataSaver
	{
		private static PlayerDataSaver instance;

		private readonly HashSet<PlayerProgress> changed = new HashSet<PlayerProgress>();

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

		/// <summary>
		/// Adds a changed progress to the batch.
		/// </summary>
		internal void ProgressChanged(PlayerProgress progress)
		{
			lock (changed)
			{
				if (changed.Count == 0)
				{
					Loom.QueueOnMainThread(SaveToDisk);
				}
				changed.Add(progress);
			}
		}

		public void SaveToDisk()
		{
			PlayerProgress[] batch;
			lock (changed)
			{
				batch = new PlayerProgress[changed.Count];
				changed.CopyTo(batch);
				changed.Clear();
			}
			foreach (PlayerProgress progress in batch)
			{
				progress.SaveToDisk(progress.Serialize());
			}
		}
	}
}
