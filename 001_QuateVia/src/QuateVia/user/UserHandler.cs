using System;

namespace QuateVia.user
{
	/// <summary>
	/// Holds the signed-in user.
	/// </summary>
	public class UserHandler
	{
		private static UserHandler instance;

		public static UserHandler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UserHandler();
				}
				return instance;
			}
		}

		public User CurrentUser { get; private set; }

		/// <summary>
		/// Saves the current user's data, including its group rights and current group.
		/// </summary>
		public void SaveToFile()
		{
			throw new NotImplementedException();
		}
	}
}
