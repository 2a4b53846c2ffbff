using System.Collections.Generic;

namespace QuateVia.connection
{
	/// <summary>
	/// A share of player groups or players, as listed by the server. Only one of groupNames and
	/// playerNames is filled, depending on what was shared.
	/// </summary>
	public class PendingShare
	{
		public string sharerName;
		public string targetEmail;
		public string authCode;
		public List<string> groupNames;
		public List<string> playerNames;
	}
}
