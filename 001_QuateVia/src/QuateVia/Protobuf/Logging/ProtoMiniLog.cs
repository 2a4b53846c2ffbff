using ProtoBuf;

namespace QuateVia.Protobuf.Logging
{
	/// <summary>
	/// A player's minilog, handed with each of its trials to the player data listeners.
	/// </summary>
	[ProtoContract]
	public class ProtoMiniLog
	{
		public ProtoMiniLog()
		{
		}
	}
}
