// STAND-IN for the game's online server and its sign-in service: not the real server and not
// written from it. It listens on 127.0.0.1 only, takes each request packet from the body of an
// HTTP POST and answers it, in the layouts QuateVia.connection.GameServer reads, from state it keeps
// in memory (accounts, groups with rights, players, game states, minilogs, settings, shares).
// Sign-in stand-in: any non-empty auth token signs in, and each distinct token is its own account.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using QuateVia.connection;

namespace QuateVia.GameServerStandIn
{
	public class StandInServer : IDisposable
	{
		/// <summary>User settings larger than this are refused with TooMuchData.</summary>
		public const int MaxSettingsBytes = 65536;
		const int ResearchPageSize = 100;
		const byte GroupShare = 1, PlayerShare = 2;

		class Account
		{
			public long id;
			public string token;
			public Group defaultGroup, archivedGroup;
			public byte[] settings;
		}

		class Group
		{
			public long id;
			public string name;
			/// <summary>Rights type per account ID.</summary>
			public Dictionary<long, int> rights = new Dictionary<long, int>();
			public List<long> players = new List<long>();
		}

		class PlayerRecord
		{
			public long id;
			public string name, researchCode, passCode;
			public byte gender;
			public bool excluded, hasState;
			public DateTime created, modified, latestLog;
			public int version;
			public long points;
			public byte[] progress, analysis, avatar, overview;
			public List<KeyValuePair<string, byte[]>> logs = new List<KeyValuePair<string, byte[]>>();
		}

		class Share
		{
			public long sharer;
			public string sharerName, email, code;
			public byte type;
			public List<long> ids = new List<long>();
			public List<int> rights = new List<int>();
		}

		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		readonly Dictionary<long, Group> groups = new Dictionary<long, Group>();
		readonly Dictionary<long, PlayerRecord> players = new Dictionary<long, PlayerRecord>();
		readonly Dictionary<string, long[]> playerTokens = new Dictionary<string, long[]>();
		readonly List<Share> shares = new List<Share>();
		long nextAccountID, nextGroupID, nextPlayerID;
		DateTime lastTime;

		readonly HttpListener listener = new HttpListener();
		readonly Thread thread;

		public int Port { get; private set; }

		/// <summary>
		/// Starts serving http://127.0.0.1:port/ on a background thread; port 0 picks a free one.
		/// </summary>
		public static StandInServer Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			return new StandInServer(port);
		}

		StandInServer(int port)
		{
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		public void Dispose()
		{
			listener.Close();
			thread.Join();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				byte[] reply = new byte[0];
				try
				{
					MemoryStream body = new MemoryStream();
					context.Request.InputStream.CopyTo(body);
					int version;
					int.TryParse(context.Request.Headers["Protocol-Version"], out version);
					reply = Answer(ZalnenorRequestPacket.FromBytes(body.ToArray()), version).ToBytes();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("stand-in game server: bad request: " + e.Message);
					context.Response.StatusCode = 400;
				}
				context.Response.ContentLength64 = reply.Length;
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
		}

		static ZalnenorResponsePacket Reply(ZalnenorStatusCode status, params object[] values)
		{
			ZalnenorResponsePacket reply = new ZalnenorResponsePacket(status);
			foreach (object value in values)
				Add(reply, value);
			return reply;
		}

		static void Add(ZalnenorPacket packet, object value)
		{
			if (value is long) packet.AddParameter((long)value);
			else if (value is int) packet.AddParameter((int)value);
			else if (value is byte) packet.AddParameter((byte)value);
			else if (value is bool) packet.AddParameter((bool)value);
			else if (value is DateTime) packet.AddParameter((DateTime)value);
			else if (value is byte[] || value == null) packet.AddParameter((byte[])value);
			else packet.AddParameter((string)value);
		}

		/// <summary>The current time, later than any time handed out before.</summary>
		DateTime Now()
		{
			DateTime now = DateTime.UtcNow;
			lastTime = now > lastTime ? now : lastTime.AddTicks(1);
			return lastTime;
		}

		static string NewCode()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
		}

		Account SignIn(string token)
		{
			Account account;
			if (!accounts.TryGetValue(token, out account))
			{
				account = new Account { id = ++nextAccountID, token = token };
				account.defaultGroup = new Group { id = -1, name = "default" };
				account.archivedGroup = new Group { id = -2, name = "archived" };
				accounts[token] = account;
			}
			return account;
		}

		/// <summary>The account's default and archived groups, then the groups it has rights to.</summary>
		IEnumerable<Group> GroupsOf(Account account)
		{
			return new[] { account.defaultGroup, account.archivedGroup }.Concat(groups.Values.Where(g => g.rights.ContainsKey(account.id)));
		}

		/// <summary>The group, or null when the account has no rights to it; -1 and -2 are the account's own.</summary>
		Group FindGroup(Account account, long groupID)
		{
			return GroupsOf(account).FirstOrDefault(g => g.id == groupID);
		}

		static int Right(Account account, Group group)
		{
			return group.id < 0 ? 1 : group.rights[account.id];
		}

		/// <summary>The player, or null unless it is in one of the account's groups.</summary>
		PlayerRecord FindPlayer(Account account, long playerID)
		{
			PlayerRecord player;
			return players.TryGetValue(playerID, out player) && GroupsOf(account).Any(g => g.players.Contains(playerID)) ? player : null;
		}

		bool IsShared(PlayerRecord player)
		{
			return accounts.Values.Count(a => FindPlayer(a, player.id) != null) > 1;
		}

		List<long> ReadIDs(ZalnenorRequestPacket request, int count)
		{
			List<long> ids = new List<long>();
			for (int i = 0; i < count || (count < 0 && request.HasMoreParameters); i++)
				ids.Add(request.GetNextParameter<long>());
			return ids;
		}

		ZalnenorResponsePacket Answer(ZalnenorRequestPacket request, int protocolVersion)
		{
			string token = request.GetNextParameter<string>();
			Account account = string.IsNullOrEmpty(token) ? null : SignIn(token);
			ZalnenorServerCommands command = request.Command;
			bool addPlayers = command == ZalnenorServerCommands.ADD_PLAYERS_TO_GROUP;
			if (addPlayers || command == ZalnenorServerCommands.REMOVE_PLAYERS_FROM_GROUP)
			{
				long groupID = request.GetNextParameter<long>();
				List<long> ids = ReadIDs(request, request.GetNextParameter<int>());
				Group group = account == null ? null : FindGroup(account, groupID);
				if (group == null)
					return Reply(account == null ? ZalnenorStatusCode.InvalidUserID : ZalnenorStatusCode.InsufficientRights);
				foreach (long id in ids)
				{
					if (!addPlayers)
						group.players.Remove(id);
					else if (FindPlayer(account, id) != null && !group.players.Contains(id))
						group.players.Add(id);
				}
				ZalnenorResponsePacket reply = Reply(ZalnenorStatusCode.OK, groupID, group.name, Right(account, group), group.players.Count);
				foreach (long id in group.players)
					reply.AddParameter(id);
				return reply;
			}
			if (account == null)
				return Reply(ZalnenorStatusCode.InvalidUserID);

			switch (command)
			{
				case ZalnenorServerCommands.VALIDATE_PLAYER_CODE:
				{
					string code = request.GetNextParameter<string>();
					return Reply(!string.IsNullOrEmpty(code) && players.Values.Any(p => p.researchCode == code) ? ZalnenorStatusCode.OK : ZalnenorStatusCode.InvalidAuthCode);
				}
				case ZalnenorServerCommands.ADD_PLAYERGROUP:
				{
					Group group = new Group { id = ++nextGroupID, name = request.GetNextParameter<string>() };
					group.rights[account.id] = 1;
					groups[group.id] = group;
					return Reply(ZalnenorStatusCode.OK, group.id);
				}
				case ZalnenorServerCommands.UPDATE_PLAYERGROUP:
				{
					Group group = FindGroup(account, request.GetNextParameter<long>());
					List<long> ids = ReadIDs(request, request.GetNextParameter<int>());
					if (group == null)
						return Reply(ZalnenorStatusCode.InsufficientRights);
					group.players = ids.Where(id => FindPlayer(account, id) != null).Distinct().ToList();
					return Reply(ZalnenorStatusCode.OK);
				}
				case ZalnenorServerCommands.REMOVE_PLAYERGROUP:
				{
					Group group = FindGroup(account, request.GetNextParameter<long>());
					if (group == null || group.id < 0)
						return Reply(ZalnenorStatusCode.InsufficientRights);
					group.rights.Remove(account.id);
					if (group.rights.Count == 0)
						groups.Remove(group.id);
					return Reply(ZalnenorStatusCode.OK);
				}
				case ZalnenorServerCommands.REGISTER_PLAYER:
				{
					PlayerRecord player = new PlayerRecord { id = nextPlayerID + 1, name = request.GetNextParameter<string>(), gender = request.GetNextParameter<byte>() };
					request.GetNextParameter<long>(); // the client's local ID
					player.excluded = request.GetNextParameter<bool>();
					player.researchCode = request.GetNextParameter<string>();
					player.avatar = request.GetNextParameter<byte[]>();
					request.GetNextParameter<long>(); // the old read-only flag
					player.created = request.GetNextParameter<DateTime>();
					player.passCode = request.GetNextParameter<string>();
					List<Group> targets = ReadIDs(request, request.GetNextParameter<byte>()).Select(id => FindGroup(account, id)).ToList();
					if (targets.Contains(null))
						return Reply(ZalnenorStatusCode.InsufficientRights);
					// The default group holds all of the account's players.
					targets.Add(account.defaultGroup);
					nextPlayerID++;
					player.modified = Now();
					players[player.id] = player;
					foreach (Group group in targets.Distinct())
						group.players.Add(player.id);
					return Reply(ZalnenorStatusCode.OK, player.id);
				}
				case ZalnenorServerCommands.GET_PLAYERGROUPS_AND_PLAYERS:
				{
					// The status byte tells of shares sent to the account's name that wait for it.
					byte status = shares.Any(s => s.email == account.token) ? GameServer.PENDING_SHARES : (byte)0;
					List<Group> list = GroupsOf(account).ToList();
					ZalnenorResponsePacket reply = Reply(ZalnenorStatusCode.OK, status, list.Count);
					foreach (Group group in list)
					{
						Add(reply, group.id);
						Add(reply, group.name);
						Add(reply, Right(account, group));
						if (protocolVersion >= 9)
							Add(reply, group.rights.Count > 1);
						Add(reply, group.players.Count);
						foreach (long id in group.players)
							Add(reply, id);
					}
					return reply;
				}
				case ZalnenorServerCommands.GET_PLAYERS_OF_GROUP:
				{
					string name = request.GetNextParameter<string>();
					bool timeStamps = request.GetNextParameter<bool>();
					Group group = GroupsOf(account).FirstOrDefault(g => g.name == name);
					if (group == null)
						return Reply(ZalnenorStatusCode.InsufficientRights);
					ZalnenorResponsePacket reply = Reply(ZalnenorStatusCode.OK);
					foreach (long id in group.players)
					{
						Add(reply, id);
						if (timeStamps)
							Add(reply, players[id].modified);
					}
					return reply;
				}
				case ZalnenorServerCommands.FETCH_RESEARCH_CODES:
				{
					List<string> codes = new List<string>();
					foreach (long id in ReadIDs(request, -1))
					{
						PlayerRecord player = FindPlayer(account, id);
						if (player == null)
							return Reply(ZalnenorStatusCode.InsufficientRights, "No rights to player " + id);
						if (string.IsNullOrEmpty(player.researchCode))
							player.researchCode = NewCode();
						codes.Add(player.researchCode);
					}
					return Reply(ZalnenorStatusCode.OK, codes.ToArray());
				}
				case ZalnenorServerCommands.GET_PLAYER_PROFILES:
				{
					ZalnenorResponsePacket reply = Reply(ZalnenorStatusCode.OK);
					while (request.HasMoreParameters)
					{
						PlayerRecord player = FindPlayer(account, request.GetNextParameter<long>());
						DateTime known = request.GetNextParameter<DateTime>();
						if (player == null)
							continue;
						// The avatar and overview go only to a client that has not seen the latest change.
						bool changed = known < player.modified;
						foreach (object value in new object[] { player.id, player.researchCode, player.name, player.gender, player.modified,
							changed ? player.avatar : null, changed ? player.overview : null, player.latestLog, player.created, player.passCode, IsShared(player) })
							Add(reply, value);
					}
					return reply;
				}
				case ZalnenorServerCommands.SEND_MINILOGS:
				{
					PlayerRecord player = FindPlayer(account, request.GetNextParameter<long>());
					if (player == null)
						return Reply(ZalnenorStatusCode.InsufficientRights);
					while (request.HasMoreParameters)
					{
						KeyValuePair<string, byte[]> log = new KeyValuePair<string, byte[]>(request.GetNextParameter<string>(), request.GetNextParameter<byte[]>());
						player.logs.RemoveAll(l => l.Key == log.Key);
						player.logs.Add(log);
						// A log is named after the time it was written, in ticks.
						long written = long.Parse(Path.GetFileNameWithoutExtension(log.Key));
						if (written > player.latestLog.Ticks)
							player.latestLog = new DateTime(written, DateTimeKind.Utc);
					}
					return Reply(ZalnenorStatusCode.OK);
				}
				case ZalnenorServerCommands.GET_MINILOGS:
				{
					PlayerRecord player = FindPlayer(account, request.GetNextParameter<long>());
					string cursor = request.GetNextParameter<string>();
					int pageSize = request.GetNextParameter<int>();
					if (player == null)
						return Reply(ZalnenorStatusCode.InsufficientRights);
					int start = string.IsNullOrEmpty(cursor) ? 0 : int.Parse(cursor);
					List<KeyValuePair<string, byte[]>> page = player.logs.Skip(start).Take(pageSize).ToList();
					ZalnenorResponsePacket reply = Reply(ZalnenorStatusCode.OK, page.Count);
					foreach (KeyValuePair<string, byte[]> log in page)
					{
						Add(reply, log.Key);
						Add(reply, log.Value);
					}
					Add(reply, (start + page.Count).ToString());
					return reply;
				}
				case ZalnenorServerCommands.SET_GAME_STATE:
				{
					PlayerRecord player = FindPlayer(account, request.GetNextParameter<long>());
					int version = request.GetNextParameter<int>();
					DateTime basedOn = request.GetNextParameter<DateTime>();
					byte[] progress = request.GetNextParameter<byte[]>(), analysis = request.GetNextParameter<byte[]>();
					long points = request.GetNextParameter<long>();
					byte[] avatar = request.GetNextParameter<byte[]>(), overview = request.GetNextParameter<byte[]>();
					bool force = request.GetNextParameter<bool>();
					if (player == null)
						return Reply(ZalnenorStatusCode.InsufficientRights);
					if (player.hasState && version < player.version)
						return Reply(ZalnenorStatusCode.GameStateIncompatible, player.version, player.modified, player.points);
					// A state changed after the one the data was built on, or with as many points, wins.
					if (player.hasState && !force && (player.modified > basedOn || player.points >= points))
						return Reply(ZalnenorStatusCode.GameStateConflict, player.version, player.modified, player.points);
					player.hasState = true;
					player.version = version;
					player.progress = progress;
					player.analysis = analysis;
					player.points = points;
					player.avatar = avatar;
					player.overview = overview;
					player.modified = Now();
					return Reply(ZalnenorStatusCode.OK, player.modified);
				}
				case ZalnenorServerCommands.GET_GAME_STATE:
				{
					PlayerRecord player = FindPlayer(account, request.GetNextParameter<long>());
					if (player == null)
						return Reply(ZalnenorStatusCode.InsufficientRights);
					if (!player.hasState)
						return Reply(ZalnenorStatusCode.OK);
					return Reply(ZalnenorStatusCode.OK, player.version, player.modified, player.points, player.progress, player.analysis, player.avatar, player.overview);
				}
				case ZalnenorServerCommands.GET_PLAYER_TOKEN:
				{
					long[] allowed = ReadIDs(request, -1).Where(id => FindPlayer(account, id) != null).ToArray();
					string playerToken = Guid.NewGuid().ToString("N");
					playerTokens[playerToken] = allowed;
					ZalnenorResponsePacket reply = Reply(ZalnenorStatusCode.OK, playerToken);
					foreach (long id in allowed)
						reply.AddParameter(id);
					return reply;
				}
				case ZalnenorServerCommands.GET_PLAYER_IDS_RESEARCH:
				{
					string cursor = request.GetNextParameter<string>();
					long after = string.IsNullOrEmpty(cursor) ? 0 : long.Parse(cursor);
					List<long> ids = players.Values.Where(p => !p.excluded && p.id > after).Select(p => p.id).OrderBy(id => id).Take(ResearchPageSize).ToList();
					ZalnenorResponsePacket reply = Reply(ZalnenorStatusCode.OK, ids.Count);
					foreach (long id in ids)
						reply.AddParameter(id);
					reply.AddParameter((ids.Count > 0 ? ids[ids.Count - 1] : after).ToString());
					return reply;
				}
				case ZalnenorServerCommands.GET_GAME_SETTINGS:
					return Reply(ZalnenorStatusCode.OK, account.settings);
				case ZalnenorServerCommands.SET_GAME_SETTINGS:
				{
					byte[] data = request.GetNextParameter<byte[]>();
					if (data != null && data.Length > MaxSettingsBytes)
						return Reply(ZalnenorStatusCode.TooMuchData);
					account.settings = data;
					return Reply(ZalnenorStatusCode.OK);
				}
				case ZalnenorServerCommands.SHARE_PLAYERGROUP:
				case ZalnenorServerCommands.SHARE_PLAYERS:
				{
					bool groupShare = command == ZalnenorServerCommands.SHARE_PLAYERGROUP;
					Share share = new Share { sharer = account.id, sharerName = request.GetNextParameter<string>(), email = request.GetNextParameter<string>(), code = NewCode(), type = groupShare ? GroupShare : PlayerShare };
					request.GetNextParameter<string>(); // the e-mail's language; no e-mail is sent here
					int count = request.GetNextParameter<int>();
					for (int i = 0; i < count; i++)
					{
						long id = request.GetNextParameter<long>();
						share.ids.Add(id);
						if (groupShare)
							share.rights.Add(request.GetNextParameter<int>());
						if (groupShare ? id < 0 || FindGroup(account, id) == null : FindPlayer(account, id) == null)
							return Reply(ZalnenorStatusCode.InsufficientRights);
					}
					if (!share.email.Contains("@"))
						return Reply(ZalnenorStatusCode.InvalidEmail);
					shares.Add(share);
					return Reply(ZalnenorStatusCode.OK, share.code);
				}
				case ZalnenorServerCommands.LIST_PENDING_SHARES:
				case ZalnenorServerCommands.LIST_CREATED_SHARES:
				{
					List<Share> list;
					if (command == ZalnenorServerCommands.LIST_CREATED_SHARES)
						list = shares.Where(s => s.sharer == account.id).ToList();
					else
					{
						// By its auth code, or without one all shares sent to the account's name.
						string code = request.GetNextParameter<string>();
						list = shares.Where(s => string.IsNullOrEmpty(code) ? s.email == account.token : s.code == code).ToList();
						if (list.Any(s => s.sharer == account.id))
							return Reply(ZalnenorStatusCode.InvalidUserID);
					}
					ZalnenorResponsePacket reply = Reply(ZalnenorStatusCode.OK, list.Count);
					foreach (Share share in list)
					{
						List<string> names = share.type == GroupShare
							? share.ids.Select(id => groups.ContainsKey(id) ? groups[id].name : "").ToList()
							: share.ids.Select(id => players[id].name).ToList();
						foreach (object value in new object[] { share.sharerName, share.email, share.code, share.type, names.Count }.Concat(names))
							Add(reply, value);
					}
					return reply;
				}
				case ZalnenorServerCommands.CONFIRM_SHARE:
				{
					string code = request.GetNextParameter<string>();
					bool accept = request.GetNextParameter<bool>();
					Share share = shares.FirstOrDefault(s => s.code == code);
					if (share == null)
						return Reply(ZalnenorStatusCode.InvalidAuthCode);
					if (share.sharer == account.id)
						return Reply(ZalnenorStatusCode.InvalidUserID);
					shares.Remove(share);
					for (int i = 0; accept && i < share.ids.Count; i++)
					{
						if (share.type == PlayerShare && !account.defaultGroup.players.Contains(share.ids[i]))
							account.defaultGroup.players.Add(share.ids[i]);
						else if (share.type == GroupShare && groups.ContainsKey(share.ids[i]))
							groups[share.ids[i]].rights[account.id] = share.rights[i];
					}
					return Reply(ZalnenorStatusCode.OK);
				}
				case ZalnenorServerCommands.SET_PLAYER_PIN:
				{
					PlayerRecord player = FindPlayer(account, request.GetNextParameter<long>());
					if (player == null)
						return Reply(ZalnenorStatusCode.InsufficientRights);
					player.passCode = request.GetNextParameter<string>();
					return Reply(ZalnenorStatusCode.OK);
				}
			}
			return Reply(ZalnenorStatusCode.UnknownFailure);
		}
	}
}
