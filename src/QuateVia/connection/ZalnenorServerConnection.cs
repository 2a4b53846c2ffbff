using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using QuateVia.compression;
using QuateVia.files;
using QuateVia.player;
using QuateVia.user;
using UnityEngine;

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

		/// <summary>
		/// The calls waiting for the worker, run one at a time in the order queued.
		/// </summary>
		private readonly Queue<Action> calls = new Queue<Action>();
		private Thread worker;
		private bool stopping;

		private static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });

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
			connection.connectionAvailable = true;
			connection.worker = new Thread(connection.Work);
			connection.worker.IsBackground = true;
			connection.worker.Start();
		}

		/// <summary>
		/// Shuts the connection down and blocks until its worker has finished.
		/// </summary>
		public void ShutDownAndWaitToFinish()
		{
			ShutDown();
			lock (calls)
			{
				stopping = true;
				Monitor.Pulse(calls);
			}
			if (worker != null && worker != Thread.CurrentThread)
				worker.Join();
			connectionAvailable = false;
		}

		public abstract void ShutDown();

		protected void Send(User user, ZalnenorRequestPacket request, ServerResponseCallback callback)
		{
			// A request made by a queued call is sent within that call, so queued calls stay one at a time.
			if (Thread.CurrentThread == worker)
				Post(request, callback);
			else
				QueueNetworkCall(() => Post(request, callback));
		}

		/// <summary>
		/// Runs the call on the network queue, after the delay in milliseconds.
		/// </summary>
		public void QueueNetworkCall(Action call, int delay = 0)
		{
			lock (calls)
			{
				calls.Enqueue(() => { Thread.Sleep(delay); call(); });
				processing = true;
				Monitor.Pulse(calls);
			}
		}

		/// <summary>
		/// Sends the log files in batches of at most maxBytesPerRequest bytes and moves each sent
		/// file from sourceDirName to syncedDirName in the player's data.
		/// </summary>
		protected void SendLogs(ZalnenorServerCommands command, HashSet<FileInfo> logs, SendLogsCallback callback, Player player, string sourceDirName, string syncedDirName, bool compress, User user, BoolDelegate sendUpdate, int maxBytesPerRequest)
		{
			QueueNetworkCall(() => {
				ZalnenorStatusCode result = ZalnenorStatusCode.OK;
				DirectoryInfo syncedDir = DataStorage.Instance.GetPlayerGameDir(player.playerID, syncedDirName);
				List<FileInfo> files = new List<FileInfo>(logs);
				int next = 0;
				while (next < files.Count && result == ZalnenorStatusCode.OK)
				{
					// Request: token, player ID, then file name and contents per log until the end.
					ZalnenorRequestPacket request = new ZalnenorRequestPacket(command);
					request.AddParameter((user ?? UserHandler.Instance.CurrentUser).AuthToken);
					request.AddParameter(player.playerID);
					int first = next, bytes = 0;
					while (next < files.Count && (next == first || bytes + files[next].Length <= maxBytesPerRequest))
					{
						byte[] data = File.ReadAllBytes(files[next].FullName);
						bytes += data.Length;
						request.AddParameter(files[next].Name);
						request.AddParameter(compress ? GZipTool.CompressGZip(data) : data);
						next++;
					}
					Post(request, (response, status) => result = status);
					if (result == ZalnenorStatusCode.OK)
					{
						for (int i = first; i < next; i++)
							files[i].MoveTo(Path.Combine(syncedDir.FullName, files[i].Name), true);
					}
					bool more = next < files.Count && result == ZalnenorStatusCode.OK;
					if (sendUpdate != null)
						Loom.QueueOnMainThread(() => sendUpdate(more));
				}
				Loom.QueueOnMainThread(() => callback(result, player));
			});
		}

		public virtual void GetLogs(Player player, string cursor, GetLogsCallback callback, BoolDelegate minilogDownloadUpdate = null)
		{
			GetLogsInternal(player, new List<FileInfo>(), cursor, callback, minilogDownloadUpdate, 100, ZalnenorServerCommands.GET_MINILOGS, true, DataStorage.Instance.GetPlayerGameDir(player.playerID, "minilogs_synched"), null);
		}

		/// <summary>
		/// Downloads logs page by page from the cursor on into logDir, adding each new file to
		/// newLogs before the callback is told. A null user means the current user.
		/// </summary>
		protected void GetLogsInternal(Player player, List<FileInfo> newLogs, string cursor, GetLogsCallback callback, BoolDelegate minilogDownloadUpdate, int pageSize, ZalnenorServerCommands command, bool uncompress, DirectoryInfo logDir, User user)
		{
			QueueNetworkCall(() => {
				ZalnenorStatusCode result;
				int count = 0;
				do
				{
					// Request: token, player ID, cursor, page size. Reply: count, then file name and
					// contents per log, then the cursor of the next page.
					ZalnenorRequestPacket request = new ZalnenorRequestPacket(command);
					request.AddParameter((user ?? UserHandler.Instance.CurrentUser).AuthToken);
					request.AddParameter(player.playerID);
					request.AddParameter(cursor);
					request.AddParameter(pageSize);
					ZalnenorResponsePacket response = null;
					Post(request, (reply, status) => response = reply);
					result = response != null ? response.Status : ZalnenorStatusCode.NoConnection;
					if (result == ZalnenorStatusCode.OK)
					{
						count = response.GetNextParameter<int>();
						for (int i = 0; i < count; i++)
						{
							FileInfo file = new FileInfo(Path.Combine(logDir.FullName, Path.GetFileName(response.GetNextParameter<string>())));
							byte[] data = response.GetNextParameter<byte[]>();
							File.WriteAllBytes(file.FullName, uncompress ? GZipTool.UncompressBytesGZip(data) : data);
							newLogs.Add(file);
						}
						cursor = response.GetNextParameter<string>();
					}
					bool more = result == ZalnenorStatusCode.OK && count == pageSize;
					if (minilogDownloadUpdate != null)
						Loom.QueueOnMainThread(() => minilogDownloadUpdate(more));
				} while (result == ZalnenorStatusCode.OK && count == pageSize);
				Loom.QueueOnMainThread(() => callback(result, player, cursor));
			});
		}

		/// <summary>
		/// The worker: runs the queued calls until shut down and the queue is empty.
		/// </summary>
		private void Work()
		{
			while (true)
			{
				Action call;
				lock (calls)
				{
					while (calls.Count == 0 && !stopping)
						Monitor.Wait(calls);
					if (calls.Count == 0)
						return;
					call = calls.Dequeue();
				}
				try
				{
					call();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				lock (calls)
					processing = calls.Count > 0;
			}
		}

		/// <summary>
		/// Posts the request and calls back with the parsed reply and its status, or with null and
		/// NoConnection when the server cannot be reached or answers with an HTTP error.
		/// </summary>
		private void Post(ZalnenorRequestPacket request, ServerResponseCallback callback)
		{
			ZalnenorResponsePacket response = null;
			try
			{
				HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, serverSettings.ServerURL);
				message.Content = new ByteArrayContent(request.ToBytes());
				message.Headers.Add("Protocol-Version", ProtocolVersion.ToString());
				using (HttpResponseMessage reply = http.Send(message))
				{
					reply.EnsureSuccessStatusCode();
					response = ZalnenorResponsePacket.FromBytes(reply.Content.ReadAsByteArrayAsync().Result);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("No connection to the server (" + request.Command + "): " + e.Message);
			}
			connectionAvailable = response != null;
			callback(response, response != null ? response.Status : ZalnenorStatusCode.NoConnection);
		}
	}
}
