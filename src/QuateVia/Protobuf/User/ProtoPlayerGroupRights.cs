using ProtoBuf;

namespace QuateVia.Protobuf.User
{
	/// <summary>
	/// A user's rights to one player group.
	/// </summary>
	[ProtoContract]
	public class ProtoPlayerGroupRights
	{
		[ProtoMember(1)]
		public long userID;

		[ProtoMember(2)]
		public long groupID;

		[ProtoMember(3)]
		public int rightsType;
	}
}
