namespace QuateVia.connection
{
	/// <summary>
	/// The rights a user has to a player group, sent as an int when a group is shared. The same
	/// number is stored as ProtoPlayerGroupRights.rightsType; a new group gives its creator 1.
	/// </summary>
	public enum GroupRightsType
	{
	}
}
