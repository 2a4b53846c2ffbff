namespace QuateVia.connection
{
	/// <summary>
	/// Result of a server request. The server sends one of these with each reply; NoConnection,
	/// NoNeedToDownloadLogs, NoNewPlayerData and UnknownFailure are also produced by the client
	/// itself without asking the server.
	/// </summary>
	public enum ZalnenorStatusCode
	{
		OK,
		NoConnection,
		UnknownFailure,
		NoNeedToDownloadLogs,
		NoNewPlayerData,
		GameStateIncompatible,
		GameStateConflict,
		TooMuchData,
		InsufficientRights,
		InvalidEmail,
		InvalidUserID,
		InvalidAuthCode
	}
}
