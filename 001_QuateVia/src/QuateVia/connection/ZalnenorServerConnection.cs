using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.player;
using QuateVia.user;

namespace QuateVia.connection
{
	/// <summary>
	/// Receives the parsed reply of a request and its status. It runs on the network thread;
	/// response is null when there was no connection.
	/// </summary>
	public delegate void ServerResponseCallback(ZalnenorResponsePacket response, ZalnenorStatusCode result);

	/// <summary>
	/// Told the result once a player's logs have been sent.
	/// </summary>
	public delegate void SendLogsCallback(ZalnenorStatusCode result, Player player);

	/// <summary>
	/// Told the result of a log download and the cursor for the next page.
	/// </summary>
	public delegate void GetLogsCallback(ZalnenorStatusCode result, Player player, string cursor);

	public delegate void BoolDelegate(bool value);

	/// <summary>
	/// Base of the game's server clients. Each request packet is sent as the body of an HTTP POST
	/// to serverSettings.ServerURL on a worker thread, and the parsed reply and its status are
	/// handed to the request's callback.
	/// </summary>
	public abstract class ZalnenorServerConnection
	{
		public LaunchConfig config;

		/// <summary>
		/// Assigned before SetupConnection is called.
		/// </summary>
		public ServerSettings serverSettings;

		private volatile bool connectionAvailable;
		private volatile bool processing;

		protected ZalnenorServerConnection()
		{
		}

		/// <summary>
		/// Sent with the requests; subclasses parse optional reply fields by it.
		/// </summary>
		protected virtual int ProtocolVersion
		{
			get { return 1; }
		}

		public bool ServerConnectionAvailable
		{
			get { return connectionAvailable; }
		}

		/// <summary>
		/// True while requests are queued or being sent.
		/// </summary>
		public bool IsProcessing
		{
			get { return processing; }
		}

		/// <summary>
		/// Starts the worker of a connection whose config and serverSettings are assigned.
		/// </summary>
		public static void SetupConnection(ZalnenorServerConnection connection)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Shuts the connection down and blocks until its worker has finished.
		/// </summary>
		public void ShutDownAndWaitToFinish()
		{
			throw new NotImplementedException();
		}

		public abstract void ShutDown();

		protected void Send(User user, ZalnenorRequestPacket request, ServerResponseCallback callback)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Runs the call on the network queue, after the delay in milliseconds.
		/// </summary>
		public void QueueNetworkCall(Action call, int delay = 0)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Sends the log files in batches of at most maxBytesPerRequest bytes and moves each sent
		/// file from sourceDirName to syncedDirName in the player's data.
		/// </summary>
		protected void SendLogs(ZalnenorServerCommands command, HashSet<FileInfo> logs, SendLogsCallback callback, Player player, string sourceDirName, string syncedDirName, bool compress, User user, BoolDelegate sendUpdate, int maxBytesPerRequest)
		{
			throw new NotImplementedException();
		}

		public virtual void GetLogs(Player player, string cursor, GetLogsCallback callback, BoolDelegate minilogDownloadUpdate = null)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Downloads logs page by page from the cursor on into logDir, adding each new file to
		/// newLogs before the callback is told. A null user means the current user.
		/// </summary>
		protected void GetLogsInternal(Player player, List<FileInfo> newLogs, string cursor, GetLogsCallback callback, BoolDelegate minilogDownloadUpdate, int pageSize, ZalnenorServerCommands command, bool uncompress, DirectoryInfo logDir, User user)
		{
			throw new NotImplementedException();
		}
	}
}
