using System.Collections.Generic;
using ProtoBuf;

namespace QuateVia.Protobuf.Logging
{
	/// <summary>
	/// A player's minilog of one played level, handed with each of its trials to the player data
	/// listeners.
	/// </summary>
	[ProtoContract]
	public class ProtoMiniLog
	{
		[ProtoMember(1)]
		public string levelID;

		/// <summary>
		/// When the level ended, in UTC ticks.
		/// </summary>
		[ProtoMember(2)]
		public long timestamp;

		/// <summary>
		/// How long the level was played, in milliseconds.
		/// </summary>
		[ProtoMember(3)]
		public long levelTime;

		[ProtoMember(4)]
		public List<ProtoMiniLogTrial> trials = new List<ProtoMiniLogTrial>();

		public ProtoMiniLog()
		{
		}
	}
}
