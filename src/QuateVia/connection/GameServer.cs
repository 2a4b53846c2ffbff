/*
 * Client side of the game server protocol. Each public method builds a ZalnenorRequestPacket whose
 * parameters start with the user's auth token, sends it through the inherited Send, and reads the
 * reply parameters in exactly the order the server writes them. Replies update local state before
 * the status reaches the caller: player group files, stub or refreshed Player records, the current
 * user's group rights, and the player's progress, analysis, avatar and overview data. The status
 * is most often queued onto the main thread through Loom. The static instance made by
 * CreateNewInstance and cleared by ShutDown is what Instance returns, and every request reads
 * UserHandler.Instance.CurrentUser or a passed User. Game state moves both ways by comparing local
 * and server point totals and two timestamps on the player.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using QuateVia;
using QuateVia.avatar;
using QuateVia.compression;
using QuateVia.files;
using QuateVia.Analysis;
using QuateVia.player;
using QuateVia.user;
using QuateVia.Protobuf.User;

namespace QuateVia.connection
{
	/// <summary>
	/// Request methods for the game server, built on ZalnenorServerConnection. The static field
	/// below holds the instance that Instance returns, and CreateNewInstance replaces that instance
	/// as a whole rather than reconfiguring it.
	/// </summary>
	public class GameServer : ZalnenorServerConnection
	{
		
		/// <summary>
		/// Tag value read from share records in ListPendingShares and ListCreatedShares. A record
		/// tagged with this value carries a list of group names, while a record tagged 2 carries
		/// player names.
		/// </summary>
		public const byte PENDING_SHARES = 1;

		/// <summary>
		/// Null until CreateNewInstance runs and null again after ShutDown, so code that may run
		/// before setup should check hasInstance or ConnectionAvailable rather than dereference
		/// Instance.
		/// </summary>
		private static GameServer connection;

		//Keeps track of retries for user token getting. Upon reaching a certain threshold, further retry attempts are not made
		int playerTokenRetries = 0;
		
        /// <summary>
        /// Fixed at 9 for this client. GetGroupsAndPlayers checks it to decide whether each group
        /// record carries a shared flag, so with this value the flag is always read and the reply
        /// layout must include it.
        /// </summary>
        protected override int ProtocolVersion {
            get {
                return 9;
            }
        }
		
	
		public GameServer () : base ()
		{
			
		}

        public static GameServer Instance { get { return connection; } }
		public static bool hasInstance { get { return connection != null; } }
		/// <summary>
		/// True only when an instance exists and the base class reports its connection as
		/// available; a null instance gives false instead of throwing.
		/// </summary>
		public static bool ConnectionAvailable { get { return connection != null && connection.ServerConnectionAvailable; } }
		/// <summary>
		/// A previous instance is shut down and waited on first, so two connections never overlap.
		/// The new instance gets its config and server settings before it is passed to
		/// SetupConnection.
		/// </summary>
		public static void CreateNewInstance(LaunchConfig config)
		{
			if(connection != null)
				connection.ShutDownAndWaitToFinish ();
			
			if(Game.IsDebugBuild)
				Debug.Log("<color=lime>Creating game server instance to</color> " + config.GameServerSettings.ServerURL);

			// Assigned to the static field before it is configured, so Instance already returns
			// this object while the next lines fill it in.
			connection = new GameServer();

			connection.config = config;

			connection.serverSettings = config.GameServerSettings;

			ZalnenorServerConnection.SetupConnection(connection);
		}
		
        internal AnalysisData GetPlayerAnalysisData (long playerID, bool fetchFromServer)
        {
            return AnalysisData.LoadFromFile(playerID);
        }
        internal void SendPlayerAnalysisData (AnalysisData analysisData, bool sendToServer)
        {
            if (analysisData == null || analysisData.GetPlayer().readOnly) {
                return;
            }
			if (analysisData.PlayerID < 0 || !sendToServer) {
		        return;
            }
        }

        /// <summary>
        /// A null response or a NoConnection status maps to NoConnection. Any other reply, OK or a
        /// refusal, is passed through unchanged, and the callback runs on the main thread.
        /// </summary>
        public void ValidatePlayerCode (User user, string code, ValidateCallback callback)
		{
			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.VALIDATE_PLAYER_CODE);
			request.AddParameter (user.AuthToken);
			request.AddParameter (code);

			this.Send (user, request, (response, serverResult) => {
				if (response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					Loom.QueueOnMainThread(()=>{
						callback.Invoke(ZalnenorStatusCode.NoConnection);
					});
					return;
				}
				
				// Reached for every reply the server actually sent, including refusals; only a
				// missing response skips it. The same step recurs in the group, registration,
				// profile and game state methods below.
				AuthServer.Instance.AuthSuccess ();
				
				Loom.QueueOnMainThread(()=>{
					callback.Invoke(serverResult);
				});
			});
		}

		/// <summary>
		/// On OK the reply's first parameter is the new group ID. The group is saved locally under
		/// that ID, and a rights entry for it is appended to the user's list before the user file
		/// is saved. Every non-OK result reports group ID 0.
		/// </summary>
		public void AddPlayerGroup (string groupName, AddPlayerGroupCallback callback)
		{
			if(Game.IsDebugBuild)
				Debug.Log("Adding player group " + groupName);

			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.ADD_PLAYERGROUP);
			request.AddParameter (UserHandler.Instance.CurrentUser.AuthToken);
			request.AddParameter (groupName);

			this.Send (UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				if (response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					// Server request failed
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, groupName, 0);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess ();
				
				if (serverResult == ZalnenorStatusCode.OK) {
					// Group added, store information
					
					
					long groupID = response.GetNextParameter<long>();
					PlayerGroup newGroup = new PlayerGroup(groupID, groupName);
					newGroup.SaveToFile();
					
					ProtoPlayerGroupRights newRights = new ProtoPlayerGroupRights();
					newRights.groupID = groupID;
					newRights.rightsType = 1;

					// Added to the in-memory list before SaveToFile, so the saved user already
					// includes the new group. A later GetGroupsAndPlayers replaces this whole list
					// with the server's.
					UserHandler.Instance.CurrentUser.playerGroupRights.Add(newRights);
					
					UserHandler.Instance.SaveToFile();
					
					Loom.QueueOnMainThread(()=>{
						callback.Invoke(serverResult, groupName, groupID);
					});
				} else {
					Loom.QueueOnMainThread(()=>{
						callback.Invoke(serverResult, groupName, 0);
					});
				}
			});
		}

		/// <summary>
		/// Sends the group's ID, its count and then every ID from playerIDs, so the server learns
		/// how many IDs follow before reading them. Nothing local changes here; the same group
		/// object is handed back with the status.
		/// </summary>
		public void UpdatePlayerGroup (PlayerGroup group, UpdatePlayerGroupCallback callback)
		{
			if(Game.IsDebugBuild)
				Debug.Log("Updating player group " + group.groupName);

			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.UPDATE_PLAYERGROUP);
			request.AddParameter (UserHandler.Instance.CurrentUser.AuthToken);
			request.AddParameter (group.groupID);
			request.AddParameter (group.count);

			foreach(long playerID in group.playerIDs) {
				request.AddParameter (playerID);
			}

			this.Send (UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				if (response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					// Server request failed
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, group);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess ();

				Loom.QueueOnMainThread(()=>{
					callback.Invoke(serverResult, group);
				});
			});
		}

		/// <summary>
		/// On OK only the user's rights list is edited and saved. The group's own saved file is not
		/// touched by this method.
		/// </summary>
		public void RemovePlayerGroup (PlayerGroup group, RemovePlayerGroupCallback callback)
		{
			if(Game.IsDebugBuild)
				Debug.Log("Removing player group " + group.groupName);

			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.REMOVE_PLAYERGROUP);
			request.AddParameter (UserHandler.Instance.CurrentUser.AuthToken);
			request.AddParameter (group.groupID);
			
			this.Send (UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				if (response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					// Server request failed
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, group);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess ();
				
				if (serverResult == ZalnenorStatusCode.OK) {
					// Group removed, remove group rights

					List<ProtoPlayerGroupRights> groups = UserHandler.Instance.CurrentUser.playerGroupRights;
					// Scans from the end and stops at the first hit, so exactly one matching entry
					// goes even if the ID appears twice. For rights [A, B, A] and group A, index 2
					// is removed and [A, B] is saved.
					for(int groupIndex = groups.Count - 1; groupIndex >= 0; groupIndex--) {
						if(groups[groupIndex].groupID == group.groupID) {
							groups.RemoveAt(groupIndex);
							break;
						}
					}
					
					UserHandler.Instance.SaveToFile();

				}

				Loom.QueueOnMainThread(()=>{
					callback.Invoke(serverResult, group);
				});
			});
		}

		/// <summary>
		/// One request serves both directions, with the add flag choosing the command. The request
		/// lists the group ID, a player count and the IDs. On OK the reply describes the group's
		/// full membership, which replaces the local group's players. The callback gets the group
		/// as the server now sees it, or null on any failure.
		/// </summary>
		public void AddRemovePlayersToGroup (List<Player> playersList, long groupID, AddRemovePlayersToGroupCallback callback, bool add)
		{
			ZalnenorRequestPacket request = new ZalnenorRequestPacket (add ? ZalnenorServerCommands.ADD_PLAYERS_TO_GROUP : ZalnenorServerCommands.REMOVE_PLAYERS_FROM_GROUP);
			request.AddParameter (UserHandler.Instance.CurrentUser.AuthToken);
			request.AddParameter (groupID);
			request.AddParameter (playersList.Count);
			foreach (Player player in playersList) {
				request.AddParameter (player.playerID);
			}

			this.Send (UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				if (response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					// Server request failed
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, null);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess ();

				// A refused call carries no group, so the local group is left as it was.
				if (serverResult != ZalnenorStatusCode.OK) {
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(serverResult, null);
					});
					return;
				}

				// Reply fields must be read in the order the server writes them: group ID, name,
				// rights, player count, then the IDs. The group ID read here only moves past that
				// field; the local group is keyed on the request's groupID.
				long myGroupID = response.GetNextParameter<long>();
				string groupName = response.GetNextParameter<string>();
				int right = response.GetNextParameter<int>();

				ProtoPlayerGroupRights groupRights = new ProtoPlayerGroupRights();
				groupRights.userID = UserHandler.Instance.CurrentUser.UserID;
				groupRights.groupID = groupID;
				groupRights.rightsType = right;

				int playerCount = response.GetNextParameter<int>();

				PlayerGroup localGroup = null;
				// The default and archived groups come from the user's own loaders, and their ID
				// is set to the matching constant. Every other ID is looked up in the saved group
				// files.
				if (groupID == PlayerGroup.DEFAULT_GROUP_ID) {
					localGroup = UserHandler.Instance.CurrentUser.LoadDefaultGroup();
					localGroup.groupID = groupID;
				} else if (groupID == PlayerGroup.ARCHIVED_GROUP_ID) {
					localGroup = UserHandler.Instance.CurrentUser.LoadArchivedGroup();
					localGroup.groupID = groupID;
				} else {
					localGroup = PlayerGroup.LoadPlayerGroup(groupID);
				}

				Dictionary<long, Player> players = new Dictionary<long, Player>();
				// A group not found locally is created under the server's name, so the reply is
				// applied even when no local copy existed.
				if(localGroup == null)
				{
					localGroup = new PlayerGroup(groupID, groupName);
				}
				

				// Each listed ID is resolved to a Player. IDs with no saved player get a bare
				// Player saved to disk at once, so later lookups by that ID succeed. Writing by
				// key means a repeated ID keeps a single entry.
				for(int playerIndex = 0; playerIndex < playerCount; playerIndex++) {
					long playerID = response.GetNextParameter<long>();

					Player player = PlayerHandler.LoadPlayer(playerID);
					if(player == null) {
						player = new Player(playerID);
						PlayerHandler.SavePlayerToDisk(player);
					}
					players[playerID] = player;
				}

				// The map goes by ref into GetUnregisteredPlayers before SetPlayers, so whatever
				// that call adds or changes becomes part of the membership that is set and saved.
				localGroup.GetUnregisteredPlayers(ref players);

				localGroup.SetPlayers (players);
				localGroup.SaveToFile();

				Loom.QueueOnMainThread(()=>{
					callback.Invoke(serverResult, localGroup);
				});
			});
		}

		/// <summary>
		/// Registers a player under the current user and asks the server to put it in the listed
		/// groups. The parameter order must match the server's REGISTER_PLAYER layout exactly; the
		/// avatar goes as its serialized bytes.
		/// </summary>
		public void RegisterPlayer (Player player, List<long> groupsToAddTo, RegisterPlayerCallback callback)
		{
			Debug.Log("Registering player to server");
			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.REGISTER_PLAYER);
			request.AddParameter (UserHandler.Instance.CurrentUser.AuthToken);
			request.AddParameter (player.playerName);
			request.AddParameter ((byte)player.gender);
			request.AddParameter (player.playerID);
			request.AddParameter (player.excludedFromAnalysis);
			request.AddParameter (player.ResearchCode);
			request.AddParameter (player.avatarSettings.Serialize ());
			request.AddParameter (0L);	// Read only flag = false, this is no longer sent from client
			request.AddParameter (player.createdTimeStamp);
			request.AddParameter (player.passCode);
			// The group count is cast to byte, so it is exact only up to 255. For example, 256
			// groups would be announced as 0 while all 256 IDs still follow.
			request.AddParameter ((byte)groupsToAddTo.Count);
			for (int i = 0; i < groupsToAddTo.Count; i++) {
				request.AddParameter (groupsToAddTo [i]);
			}
			
			Send(UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					// Server request failed
					Loom.QueueOnMainThread(()=> {
						// Both the old and the new ID are the player's current ID here; only an OK
						// reply can make them differ, the new one being the ID the server returns.
						// The Player object itself is not altered, so any remapping is left to the
						// callback.
						callback.Invoke(ZalnenorStatusCode.NoConnection, player, player.playerID, player.playerID);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess();
				
				if (serverResult != ZalnenorStatusCode.OK)
				{
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(serverResult, player, player.playerID, player.playerID);
					});
					return;
				}
				
				long newPlayerID = response.GetNextParameter<long>();
				
				Loom.QueueOnMainThread(()=>{
					callback.Invoke(ZalnenorStatusCode.OK, player, player.playerID, newPlayerID);
				});
			});
		}

		/// <summary>
		/// Fetches every group the current user can see, with its players, and rebuilds local state
		/// from the reply. Each group file gets the server's membership and shared flag, unknown
		/// players are saved as stubs, and the user's rights list is replaced wholesale. The
		/// callback receives a status byte from the reply, each distinct player once, and the new
		/// rights list.
		/// </summary>
		public void GetGroupsAndPlayers(GetGroupsAndPlayersCallback callback)
		{
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.GET_PLAYERGROUPS_AND_PLAYERS);
			request.AddParameter(UserHandler.Instance.CurrentUser.AuthToken);

			Send(UserHandler.Instance.CurrentUser, request,
			   (response, serverResult) => {
				
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					Loom.QueueOnMainThread(()=>{
						callback.Invoke(ZalnenorStatusCode.NoConnection, 0, null, null);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess ();
				
				if(serverResult != ZalnenorStatusCode.OK) {
					Loom.QueueOnMainThread(()=>{
						callback.Invoke(serverResult, 0, null, null);
					});
					return;
				}
				
				// Reply layout: a status byte, a group count, then per group its ID, name, rights
				// value, shared flag, player count and that many player IDs.
				byte statusByte = response.GetNextParameter<byte>();

				List<ProtoPlayerGroupRights> rightsList = new List<ProtoPlayerGroupRights>();

				List<long> allPlayerIDs = new List<long>();
				List<Player> allPlayers = new List<Player>();
				
				int groupCount = response.GetNextParameter<int>();
				for(int groupIndex = 0; groupIndex < groupCount; groupIndex++) {
					long groupID = response.GetNextParameter<long>();
					string groupName = response.GetNextParameter<string>();
					int right = response.GetNextParameter<int>();
					bool sharedGroup = false;
					// ProtocolVersion is 9 in this class, so the flag is read for every group. A
					// lower value would leave isShared false and expect records without the flag.
					if (ProtocolVersion >= 9) {
                        sharedGroup = response.GetNextParameter<bool>();
                    }

					// Rights entries are rebuilt from the reply for the current user. They become
					// the user's list only after the loop, so an exception partway through leaves
					// the old list in place.
					ProtoPlayerGroupRights groupRights = new ProtoPlayerGroupRights();
					groupRights.userID = UserHandler.Instance.CurrentUser.UserID;
					groupRights.groupID = groupID;
					groupRights.rightsType = right;
					rightsList.Add(groupRights);

					int playerCount = response.GetNextParameter<int>();

					PlayerGroup localGroup = null;
					if (groupID == PlayerGroup.DEFAULT_GROUP_ID) {
						localGroup = UserHandler.Instance.CurrentUser.LoadDefaultGroup();
						localGroup.groupID = groupID;
					} else if (groupID == PlayerGroup.ARCHIVED_GROUP_ID) {
						localGroup = UserHandler.Instance.CurrentUser.LoadArchivedGroup();
						localGroup.groupID = groupID;
					} else {
						localGroup = PlayerGroup.LoadPlayerGroup(groupID);
					}

					if(localGroup == null)
					{
						localGroup = new PlayerGroup(groupID, groupName);
					}

					// Overwritten on every sync, so a shared state set locally survives only if
					// the server reports it too.
					localGroup.isShared = sharedGroup;

					Dictionary<long, Player> players = new Dictionary<long, Player>();

					// allPlayers collects each Player once across groups for the callback.
					// Contains is a linear scan, so a player listed in several groups is added
					// only the first time.
					for(int playerIndex = 0; playerIndex < playerCount; playerIndex++) {
						long playerID = response.GetNextParameter<long>();
						if (!allPlayerIDs.Contains(playerID)){
							allPlayerIDs.Add(playerID);
						}
						
						Player player = PlayerHandler.LoadPlayer(playerID);
						if(player == null) {
							player = new Player(playerID);
							PlayerHandler.SavePlayerToDisk(player);
						}
						players[playerID] = player;
						if (!allPlayers.Contains(player))
							allPlayers.Add(player);
					}

					localGroup.GetUnregisteredPlayers(ref players);

					bool equal = localGroup.count == players.Count;
					if (equal) {
						foreach(long playerID in players.Keys) {
							if (!localGroup.ContainsPlayerID(playerID)) {
								equal = false;
								break;
							}
						}
					}

					// Membership is replaced, not merged, and saved at once for each group. Groups
					// the reply omits keep their saved files untouched.
					localGroup.SetPlayers (players);
					localGroup.SaveToFile();
				}

				if(Game.IsDebugBuild)
					Debug.Log("Loaded " + groupCount + " player groups from server");
				
				// ResetCurrentPlayerGroup runs before the new rights list is assigned and the user
				// is saved, so both changes land in the same save.
				UserHandler.Instance.CurrentUser.ResetCurrentPlayerGroup();
				// The server's list replaces the local one entirely. For example, an entry
				// appended by AddPlayerGroup stays only if the server reports that group here.
				UserHandler.Instance.CurrentUser.playerGroupRights = rightsList;
				UserHandler.Instance.SaveToFile();
				
				Loom.QueueOnMainThread(()=>{
					callback.Invoke(ZalnenorStatusCode.OK, statusByte, allPlayers, rightsList);
				});
			});
		}

		/// <summary>
		/// Gets the player IDs of the named group and, when getTimeStamps is set, a server DateTime
		/// for each. The IDs are applied to the user's CurrentGroup, whose membership is replaced
		/// and saved. The raw ID list and the dates list go to the callback; the dates list is null
		/// without timestamps.
		/// </summary>
		public void GetPlayersOfGroup (string groupName, bool getTimeStamps, GetPlayersCallback callback)
		{
			if (Game.IsDebugBuild)
				Debug.Log (string.Format ("Fetching players from server (user {0}, group {1})", UserHandler.Instance.CurrentUser.UserID, groupName));
			
			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.GET_PLAYERS_OF_GROUP);
			request.AddParameter (UserHandler.Instance.CurrentUser.AuthToken);
			request.AddParameter (groupName);
			request.AddParameter (getTimeStamps);
			
			Send (UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				
				if (response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, null, null);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess ();
				
				if (serverResult != ZalnenorStatusCode.OK) {
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(serverResult, null, null);
					});
					return;
				}
				
				List<long> serverPlayerIDs = new List<long>();
				List<DateTime> serverUpdateDates = null;

				if (getTimeStamps)
					serverUpdateDates = new List<DateTime>();

				// Reads until the reply is exhausted, taking an ID and, with timestamps, a
				// DateTime each turn, so serverUpdateDates[i] belongs to serverPlayerIDs[i]. With
				// getTimeStamps false the reply must hold IDs only, or dates would be read as IDs.
				while (response.HasMoreParameters) {
					serverPlayerIDs.Add(response.GetNextParameter<long>());
					if (getTimeStamps) {
	                    serverUpdateDates.Add(response.GetNextParameter<DateTime>());
					}
				}
	            
				if (Game.IsDebugBuild)
					Debug.Log ("Loaded player IDs from server: " + serverPlayerIDs.ListToString(","));
				
				// Load the players of the server's player IDs, creating those not locally available
				Dictionary<long, Player> players = new Dictionary<long, Player>();
				for(int i=0;i<serverPlayerIDs.Count;i++)
				{
					long pID = serverPlayerIDs[i];
					Player player = PlayerHandler.LoadPlayer(pID);
					if (player == null) {
						player = new Player(pID);
						
						PlayerHandler.SavePlayerToDisk(player);
					}
					players[pID] = player;
				}
				// As in the group methods, GetUnregisteredPlayers gets the map by ref before
				// SetPlayers replaces CurrentGroup's players and the group is saved.
				UserHandler.Instance.CurrentUser.CurrentGroup.GetUnregisteredPlayers(ref players);

				bool equal = UserHandler.Instance.CurrentUser.CurrentGroup.count == players.Count;
				if (equal) {
					foreach(long playerID in players.Keys) {
						if (!UserHandler.Instance.CurrentUser.CurrentGroup.ContainsPlayerID(playerID)) {
							equal = false;
							break;
						}
					}
				}

				UserHandler.Instance.CurrentUser.CurrentGroup.SetPlayers (players);
				UserHandler.Instance.CurrentUser.CurrentGroup.SaveToFile();

	            Loom.QueueOnMainThread(()=> {
					callback.Invoke(ZalnenorStatusCode.OK, serverPlayerIDs, serverUpdateDates);
				});
	        });
		}

		/// <summary>
		/// The IDs are sent with no count before them, so the server reads until the packet ends.
		/// Every string in an OK reply is collected in order. A refusal may carry an error string,
		/// which is logged before the callback gets null.
		/// </summary>
		public void GetResearchCodes (List<long> playerIDs, GetResearchCodesCallback callback)
		{
			if (Game.IsDebugBuild)
				Debug.Log (string.Format ("Fetching research codes from server"));
			
			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.FETCH_RESEARCH_CODES);
			request.AddParameter (UserHandler.Instance.CurrentUser.AuthToken);
			for (int i = 0; i < playerIDs.Count; i++) {
				request.AddParameter (playerIDs[i]);
			}
			
			Send (UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				
				if (response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, null);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess ();
				
				if (serverResult != ZalnenorStatusCode.OK) {
					if (response.HasMoreParameters) {
						Debug.LogError ("GetResearchCodes error: " + serverResult + ", " + response.GetNextParameter<string> ());
					}
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(serverResult, null);
					});
					return;
				}
				
				// The capacity is only a size hint: the list holds as many codes as the reply
				// carries, whatever playerIDs.Count is.
				List<string> researchCodes = new List<string>(playerIDs.Count);
				while (response.HasMoreParameters) {
					researchCodes.Add(response.GetNextParameter<string>());
				}
				
				Loom.QueueOnMainThread(()=> {
					callback.Invoke(ZalnenorStatusCode.OK, researchCodes);
				});
			});
		}

		// This is deprecated!
		internal void DeleteMiniLogs (User user, long playerID, List<string> logsToDelete)
		{
			Debug.LogWarning ("DeleteMiniLogs Not implemented");
		}

		/// <summary>
		/// An empty list returns OK with that same list and sends nothing. Each player goes out
		/// with its last known server timestamp. The reply holds one record per player the server
		/// returns, and only those end up in updatedPlayers. Failures hand back the input list
		/// unchanged.
		/// </summary>
		public void UpdatePlayerProfiles (List<Player> playersToUpdate, GetPlayerProfilesCallback callback)
		{
			if (playersToUpdate.Count == 0) {
				Loom.QueueOnMainThread(()=> {
					callback.Invoke(ZalnenorStatusCode.OK, playersToUpdate);
				});
				return;
			}
			
			Debug.Log("Fetching player profiles from server");
			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.GET_PLAYER_PROFILES);
			request.AddParameter (UserHandler.Instance.CurrentUser.AuthToken);
			
			foreach (Player player in playersToUpdate) {
				request.AddParameter (player.playerID);
				// Paired with the ID, so the server gets the timestamp this client last saw for
				// that player.
				request.AddParameter (player.CurrentKnownServerDataTimeStamp);
			}
			
			Send (UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				
				if (response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, playersToUpdate);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess ();
				
				if (serverResult != ZalnenorStatusCode.OK) {
					Loom.QueueOnMainThread (()=> {
						callback.Invoke(serverResult, playersToUpdate);
					});
					return;
				}
				
				List<Player> updatedPlayers = new List<Player> ();
				
				int playerCount = 0;
				
				while (response.HasMoreParameters) {
					playerCount++;
					
	                // Record order: ID, research code, name, gender, server data timestamp, avatar
	                // and overview bytes, latest minilog time, creation time, pass code, shared
	                // flag. Reading one field out of order shifts every field after it.
	                long playerID = response.GetNextParameter<long> ();
					Player player = PlayerHandler.LoadPlayer(playerID);
					
					player.ResearchCode = response.GetNextParameter<string> ();
					player.playerName = response.GetNextParameter<string> ();
					player.gender = response.GetNextParameter<Gender> ();
					player.CurrentKnownServerDataTimeStamp = response.GetNextParameter<DateTime> ();
					// Consumes exactly the two byte arrays between the timestamp and the minilog
					// time, even when they are empty, which keeps the rest of the record aligned.
					LoadAvatarAndProgressData (response, player);
					player.LatestMinilogOnServer = response.GetNextParameter<DateTime> ();
					player.createdTimeStamp = response.GetNextParameter<DateTime> ();
					// Stamped with the local UTC clock, not a server value, so it marks when this
					// client last refreshed the profile.
					player.ProfileLoadedFromServerTimeStamp = DateTime.UtcNow;
					player.passCode = response.GetNextParameter<string>();
					player.isShared = response.GetNextParameter<bool>();

					PlayerHandler.SavePlayerToDisk (player);
					updatedPlayers.Add (player);
				}

				// The shared saver is flushed once after every record is applied; each player was
				// already saved as it was read.
				PlayerDataSaver.Instance.SaveToDisk();

				Loom.QueueOnMainThread (()=> {
					callback.Invoke(ZalnenorStatusCode.OK, updatedPlayers);
				});
			
			});
		}

		/// <summary>
		/// Reads the avatar bytes and then the progress overview bytes, always both, so the
		/// caller's next read lands on the right parameter. A null or empty array leaves that part
		/// of the local player untouched. Otherwise the data is deserialized into the player's
		/// object, created or loaded first if missing, and written back to disk.
		/// </summary>
		private static void LoadAvatarAndProgressData (ZalnenorResponsePacket response, Player player)
		{
			byte[] avatarData = response.GetNextParameter<byte[]> ();
			if (avatarData != null && avatarData.Length > 0) {
				// A missing avatar is created from the player's ID and gender. In
				// UpdatePlayerProfiles the gender has already been replaced from the same record.
				if (player.avatarSettings == null) {
					player.avatarSettings = new PlayerAvatarSettings (player.playerID, player.gender);
				}

				player.avatarSettings.Deserialize (avatarData);
				// The player's ID wins over whatever ID the deserialized avatar bytes held, so the
				// saved avatar stays bound to this player.
				if (player.avatarSettings.PlayerID != player.playerID) {
					player.avatarSettings.PlayerID = player.playerID;
				}
				player.avatarSettings.SaveToDisk (player.avatarSettings.Serialize ());
			}
			byte[] progressOverviewData = response.GetNextParameter<byte[]> ();
			if (progressOverviewData != null && progressOverviewData.Length > 0) {
				if (player.progressOverview == null) {
	                player.LoadLocalProgressOverview(false);
				}

				player.progressOverview.Deserialize(progressOverviewData);
	            // Alerts are reloaded after the new overview is in place and before it is saved.
	            player.LoadAlerts ();
				player.progressOverview.SaveToDisk(player.playerID);
			}
		}

		/// <summary>
		/// Gathers the player's mini log files not yet synchronized into a set and passes them to
		/// the inherited SendLogs. It names minilogs as the source folder and minilogs_synched as
		/// the destination; the remaining arguments are handed on as they are.
		/// </summary>
		public void SendMinilogs (Player player, SendLogsCallback callback)
		{
			Debug.Log ("SendMinilogs " + player.playerID);
			HashSet<FileInfo> logs = new HashSet<FileInfo>();
			player.MiniLogs.GetUnsynchedMiniLogFiles (logs);
			this.SendLogs (ZalnenorServerCommands.SEND_MINILOGS, logs, callback, player, "minilogs", "minilogs_synched", true, UserHandler.Instance.CurrentUser, null, 27000);
		}

        /// <summary>
        /// Downloads the player's mini logs, up to 100 per page, into the minilogs_synched folder.
        /// It then gives the files GetLogsInternal put into newLogs to the player's MiniLogs before
        /// the caller's callback runs.
        /// </summary>
        public override void GetLogs(Player player, string cursor, GetLogsCallback callback, BoolDelegate minilogDownloadUpdate = null)
        {
			// Skips the download only when a cursor is given, the newest downloaded log is not
			// older than the server's newest, and the server time is set. A null cursor always
			// downloads. So does a server time of zero ticks, which is what a default DateTime
			// has.
			if (cursor != null && player.LatestDownloadedMinilog >= player.LatestMinilogOnServer)
            {
				if (player.LatestMinilogOnServer.Ticks > 0) {
					Loom.QueueOnMainThread (()=>{
						callback(ZalnenorStatusCode.NoNeedToDownloadLogs, player, null);
					});
					return;
				}
			}
            int pageSize = 100;
            var logDir = DataStorage.Instance.GetPlayerGameDir(player.playerID, "minilogs_synched");
			List<FileInfo> newLogs = new List<FileInfo>();
            GetLogsInternal(player, newLogs, cursor, (result, player_, cursor_) =>
			{
				// Store on player
				player.MiniLogs.NewLogsLoaded(newLogs);

				callback.Invoke(result, player_, cursor_);
			}, minilogDownloadUpdate, pageSize, ZalnenorServerCommands.GET_MINILOGS, true, logDir, null);
		}    
        
        /// <summary>
        /// Sets (and sends if necessary) the specified player's game state (progress data) to the server. Only triggers a server update if the player state is newer
        /// than the latest known server game state.
        /// </summary>
        /// <param name="player">Player.</param>
        /// <param name="callback">Callback.</param>
        /// <param name="forceUpdate">If set to <c>true</c> insists that the game state is updated on the server regardless of client or server game state history (VERY DANGEROUS!)</param>
        public void SetGameState (Player player, SetGameStateCallback callback, bool forceUpdate = false)
        {
			// Unless forced, skips the upload when local points do not exceed the server's. Local
			// 120 against server 120 returns NoNewPlayerData, while local 130 sends, so points
			// decide which side holds newer progress.
			if (!forceUpdate && player.LocalZalnenorPoints <= player.ServerZalnenorPoints)
            {
				// No new data
				Loom.QueueOnMainThread (()=>{
					// A server version of 0 with DateTime.MinValue marks that no server values
					// were involved in this result.
					callback.Invoke(ZalnenorStatusCode.NoNewPlayerData, player, 1, player.LoadedServerDataTimeStamp, player.LocalZalnenorPoints, 0, DateTime.MinValue, 0);
				});
                return;
            }

            // Progress, analysis and avatar data all have to be loaded because each is serialized
            // into the request; a missing overview is sent as null instead.
            if (player.avatarSettings == null || player.analysisData == null
				|| player.progress == null) {
				Debug.Log("Required data not loaded, not possible to send data to server " + player.playerID);

				Loom.QueueOnMainThread (()=>{
					callback.Invoke(ZalnenorStatusCode.NoNewPlayerData, player, 1, player.LoadedServerDataTimeStamp, player.LocalZalnenorPoints, 0, DateTime.MinValue, 0);
				});

                // No data at all
                return;
            }
            Debug.Log("Set game state of player " + player.playerID);

			// The local progress data version, sent with the state and echoed to every callback.
			// GetGameState logs an error when the server reports a version above 1.
			int progressDataVersion = 1;
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.SET_GAME_STATE);
			request.AddParameter(UserHandler.Instance.CurrentUser.AuthToken);
			request.AddParameter(player.playerID);
			
			request.AddParameter(progressDataVersion);
			// The server timestamp this local data was last loaded from or saved under, sent ahead
			// of the payload.
			request.AddParameter(player.LoadedServerDataTimeStamp);
			// Progress and analysis go GZip-compressed, while avatar and overview bytes go
			// uncompressed. GetGameState decompresses the same two fields on the way back.
			request.AddParameter(GZipTool.CompressGZip(player.progress.Serialize()));
			request.AddParameter(GZipTool.CompressGZip(player.analysisData.Serialize()));
			request.AddParameter(player.LocalZalnenorPoints);
			request.AddParameter(player.avatarSettings.Serialize());
			// A null array still fills the overview's position, so the force flag after it stays
			// where the server expects it.
			if (player.progressOverview != null)
				request.AddParameter(player.progressOverview.Serialize());
			else
				request.AddParameter((byte[])null);
			request.AddParameter (forceUpdate);
			
			Send(UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					// Server request failed
					Loom.QueueOnMainThread(()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, player, progressDataVersion, player.LoadedServerDataTimeStamp, player.LocalZalnenorPoints, 0, DateTime.MinValue, 0);
					});
					return;
				}
				
				// Update auth time
				AuthServer.Instance.AuthSuccess();
				
				// Incompatible and conflict replies both carry the server's version, timestamp and
				// points. Storing that timestamp as CurrentKnownServerDataTimeStamp makes it
				// differ from LoadedServerDataTimeStamp whenever the server's time is not the one
				// loaded, which is the condition GetGameState needs before it will fetch.
				if (serverResult == ZalnenorStatusCode.GameStateIncompatible)
				{
					// Client data too old, no longer accepted
					int serverDataVersion = response.GetNextParameter<int>();
					DateTime serverModifiedTime = response.GetNextParameter<DateTime>();
					long serverZalnenorPoints = response.GetNextParameter<long>();
					player.CurrentKnownServerDataTimeStamp = serverModifiedTime;
					
					Loom.QueueOnMainThread(()=> {
						callback.Invoke(serverResult, player, progressDataVersion, player.LoadedServerDataTimeStamp, player.LocalZalnenorPoints, serverDataVersion, serverModifiedTime, serverZalnenorPoints);
					});
					return;
				}
				else if (serverResult == ZalnenorStatusCode.GameStateConflict)
				{
					// Data is not sent because server has equal or newer game state
					int serverDataVersion = response.GetNextParameter<int>();
					DateTime serverModifiedTime = response.GetNextParameter<DateTime>();
					long serverZalnenorPoints = response.GetNextParameter<long>();
					player.CurrentKnownServerDataTimeStamp = serverModifiedTime;
					
					Loom.QueueOnMainThread(()=> {
						callback.Invoke(serverResult, player, progressDataVersion, player.LoadedServerDataTimeStamp, player.LocalZalnenorPoints, serverDataVersion, serverModifiedTime, serverZalnenorPoints);
					});
					return;
				}
				
				// Any other non-OK status reports no server values and leaves the player
				// untouched.
				if (serverResult != ZalnenorStatusCode.OK)
				{
					Loom.QueueOnMainThread(()=> {
						callback.Invoke(serverResult, player, progressDataVersion, player.LoadedServerDataTimeStamp, player.LocalZalnenorPoints, 0, DateTime.MinValue, 0);
					});
					return;
				}

                // Update local state data
                player.ServerZalnenorPoints = player.LocalZalnenorPoints;
                // On OK the server points have just been set to the local points. Both timestamps
                // now take the server's new time, so the next GetGameState sees them equal and
                // skips the fetch; the player is then saved with these values.
                DateTime newServerTimeStamp = response.GetNextParameter<DateTime>();
				player.LoadedServerDataTimeStamp = newServerTimeStamp;
				player.CurrentKnownServerDataTimeStamp = newServerTimeStamp;
				
				PlayerHandler.SavePlayerToDisk(player);
				
				Loom.QueueOnMainThread(()=> {
					callback.Invoke(ZalnenorStatusCode.OK, player, progressDataVersion, player.LoadedServerDataTimeStamp, player.LocalZalnenorPoints, 1, newServerTimeStamp, player.ServerZalnenorPoints);
				});
			});
        }

		/// <summary>
		/// Local progress and analysis are loaded first, so there are objects to deserialize into.
		/// If the loaded and known server timestamps are equal, the method returns OK without
		/// sending a request.
		/// </summary>
		public void GetGameState (Player player, GetGameStateCallback callback)
		{
			if (player.progress == null) {
				player.LoadLocalPlayerProgress();
			}
			if (player.analysisData == null) {
	            player.LoadLocalAnalysisData();
			}

			// Do not request data from server if there is no new one
			if (player.LoadedServerDataTimeStamp == player.CurrentKnownServerDataTimeStamp)
			{
				Loom.QueueOnMainThread(()=>{
					callback.Invoke(ZalnenorStatusCode.OK, player);
				});
				return;
			}
			
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.GET_GAME_STATE);
			request.AddParameter(UserHandler.Instance.CurrentUser.AuthToken);
			request.AddParameter(player.playerID);
			
			Send(UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					// Server request failed
					Loom.QueueOnMainThread(()=> {
						callback.Invoke(ZalnenorStatusCode.NoConnection, player);
					});
					return;
				}
				
				AuthServer.Instance.AuthSuccess();
				
				if(serverResult != ZalnenorStatusCode.OK)
				{
					Loom.QueueOnMainThread(()=> {
						callback.Invoke(serverResult, player);
					});
					return;
				}
				
				// An OK reply with no parameters means the server holds no state for this player.
				// The loaded timestamp is then set to the known one, so later calls stop asking
				// until something changes it.
				if(response.HasMoreParameters)
				{
					// Sent as an int and stored in a long. A value above 1 is only logged, and the
					// rest of the reply is read the same way.
					long progressDataVersion = response.GetNextParameter<int>();
					if (progressDataVersion > 1) {
						Debug.LogError("Server profile version newer than local");
					}
					DateTime serverModifiedTimeStamp = response.GetNextParameter<DateTime>();
					long serverZalnenorPoints = response.GetNextParameter<long>();
					
					if (serverZalnenorPoints != player.ServerZalnenorPoints) {
						player.ServerZalnenorPoints = serverZalnenorPoints;
					}
					
					// Server data wins when it has more points, or equal points and a timestamp
					// not older than the loaded one. Local 50 against server 40 keeps local data,
					// while 50 against 50 with a newer server time adopts the server state. When
					// local wins, the remaining fields are left unread and neither timestamp
					// changes.
					if (serverZalnenorPoints > player.LocalZalnenorPoints || (serverModifiedTimeStamp >= player.LoadedServerDataTimeStamp && serverZalnenorPoints == player.LocalZalnenorPoints)) {
						if(Game.IsDebugBuild)
							Debug.Log("Player " + player.playerID + " data updated from server.");
						// The payloads follow in a fixed order: compressed progress, compressed
						// analysis, then avatar and overview through LoadAvatarAndProgressData. A
						// null array leaves that part of the local data as it was.
						byte[] progressData = response.GetNextParameter<byte[]>();
	                    if (progressData != null)
	                    {
							player.progress.Deserialize(GZipTool.UncompressBytesGZip(progressData));
							if(player.progress.PlayerID != player.playerID) {
								player.progress.PlayerID = player.playerID;
							}
							// Avatar colors are reloaded from the newly deserialized progress
							// before it is saved.
							player.LoadAvatarColors();

							//Save right away, so that if application crashes, the data is not lost
							player.progress.SaveToDisk(player.progress.Serialize());
	                    }
						byte[] analysisData = response.GetNextParameter<byte[]>();
	                    if (analysisData != null)
	                    {
							player.analysisData.Deserialize(GZipTool.UncompressBytesGZip(analysisData));
							if (player.analysisData.PlayerID != player.playerID) {
								player.analysisData.PlayerID = player.playerID;
							}
							player.analysisData.SaveToDisk(player.analysisData.Serialize());
						}

						LoadAvatarAndProgressData (response, player);

						// Both timestamps and the local points take the server's values. The next
						// GetGameState then skips the fetch, and SetGameState sends nothing until
						// local points rise above the server's.
						player.LoadedServerDataTimeStamp = serverModifiedTimeStamp;
						player.CurrentKnownServerDataTimeStamp = serverModifiedTimeStamp;
						player.LocalZalnenorPoints = serverZalnenorPoints;

						PlayerHandler.SavePlayerToDisk(player);
						PlayerDataSaver.Instance.SaveToDisk();
					}
					else {
						if(Game.IsDebugBuild)
							Debug.Log("Player " + player.playerID + " has newer local data than server data.");
					}
				}
				else {
					if(Game.IsDebugBuild)
						Debug.Log("Player " + player.playerID + " has no state on server.");
					player.LoadedServerDataTimeStamp = player.CurrentKnownServerDataTimeStamp;
				}
				
				Loom.QueueOnMainThread(()=> {
					callback.Invoke(ZalnenorStatusCode.OK, player);
				});
			});
		}

		/// <summary>
		/// Requests a player token for the user, listing every positive player ID from the user's
		/// groups. The callbacks here run directly in the calling or reply context, not through
		/// Loom.
		/// </summary>
		public void GetPlayerToken (User user, GetPlayerTokenCallback callback)
		{
			// Each non-OK reply raises the counter, an OK reply resets it, and lost connections
			// leave it alone. With this check four refusals in a row are allowed: the counter goes
			// 0, 1, 2, 3, 4, and the fifth call fails with UnknownFailure without sending.
			if(playerTokenRetries > 3){
				callback.Invoke(ZalnenorStatusCode.UnknownFailure, user);
				return;
			}
			
			// No request is made when the base class reports no connection, and the retry counter
			// is not touched.
			if(!ServerConnectionAvailable) {
				callback.Invoke(ZalnenorStatusCode.NoConnection, user);
				return;
			}
			if (Game.IsDebugBuild) {
				Debug.Log ("Get player token");
			}
		
			ZalnenorRequestPacket request = new ZalnenorRequestPacket (ZalnenorServerCommands.GET_PLAYER_TOKEN);
			request.AddParameter (user.AuthToken);

			// Loop all player IDs of the user's groups
			HashSet<long> playerIDs = new HashSet<long>();

			// Null groups are skipped, IDs of zero or below are left out, and the HashSet keeps
			// each ID once when a player sits in several groups. The IDs follow the token with no
			// count.
			List<PlayerGroup> groups = user.GetAllPlayerGroups();
			for(int groupIndex = 0; groupIndex < groups.Count; groupIndex++) {
				PlayerGroup group = groups[groupIndex];
				if(group != null) {
					foreach(long playerID in group.playerIDs) {
						if (playerID > 0) {
							playerIDs.Add(playerID);
						}
					}
				}
			}

			foreach(long playerID in playerIDs) {
				request.AddParameter(playerID);
			}

			Send (user, request,
			       (response, serverResult) => {

				if(response == null || serverResult == ZalnenorStatusCode.NoConnection) {
					callback.Invoke(ZalnenorStatusCode.NoConnection, user);
					return;
				}
					
				if(serverResult != ZalnenorStatusCode.OK) {
					playerTokenRetries++;
					callback.Invoke(serverResult, user);
					return;
				}

				// The reply is the token string followed by the allowed player IDs until the
				// packet ends. Both are stored together on the user as a new PlayerToken.
				string userToken = response.GetNextParameter<string>();

				List<long> allowedPlayerIDs = new List<long>();
	            while (response.HasMoreParameters) {
	                allowedPlayerIDs.Add(response.GetNextParameter<long>());
	            }
				user.playerToken = new User.PlayerToken(userToken, allowedPlayerIDs.ToArray());
				
				Debug.Log ("Player token fetched");

				playerTokenRetries = 0;
				
				callback.Invoke(ZalnenorStatusCode.OK, user);
			});
		}

		/// <summary>
		/// Loads the known research player IDs from a local cache file and then pages the rest from
		/// the server. The file's first line is the saved cursor and each later line one ID; lines
		/// that do not parse as a long are skipped. A missing file starts from a null cursor and an
		/// empty set, and other read errors are logged while keeping whatever was read.
		/// </summary>
		public void getPlayerIDsResearch(getPlayerIDsResearchCallback callback)
		{
            var playerIDDataFile = new FileInfo(Path.Combine(LaunchConfig.Instance.DataFolder, "playerids_" + LaunchConfig.Instance.gameID + ".txt"));
            string cursor = null;
			HashSet<long> knownIDs = new HashSet<long>();
            try {
                using (StreamReader reader = new StreamReader(playerIDDataFile.OpenRead(), Encoding.UTF8))
                {
                    cursor = reader.ReadLine();
                    while (!reader.EndOfStream)
                    {
                        long id;
                        if (long.TryParse(reader.ReadLine(), out id))
                            knownIDs.Add(id);
                    }
                }
            } catch (FileNotFoundException) {
                // Nothing to do
            } catch (Exception e) {
                Debug.LogException(e);
            }
			getPlayerIDsResearchPage(cursor, knownIDs, playerIDDataFile, callback);
		}

		/// <summary>
		/// Requests one page after the cursor and adds its IDs to knownIDs. A page with at least
		/// one ID triggers the next request with the new cursor. A page with none ends the run,
		/// writing the final cursor and every known ID back to the file before the callback. For
		/// example, pages of 3, 2 and 0 IDs cost three requests and save the cursor from the empty
		/// page.
		/// </summary>
		private void getPlayerIDsResearchPage(string cursor, HashSet<long> knownIDs, FileInfo playerIDDataFile, getPlayerIDsResearchCallback callback)
		{
			int count = 0;
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.GET_PLAYER_IDS_RESEARCH);
			request.AddParameter(UserHandler.Instance.CurrentUser.AuthToken);
            request.AddParameter(cursor);

			Send(UserHandler.Instance.CurrentUser, request, (response, serverResult) => {
				
				// On any non-OK status the response is not read, the file is not rewritten, and
				// the callback gets the IDs gathered so far.
				if(serverResult == ZalnenorStatusCode.OK)
				{
                    count = response.GetNextParameter<int>();
                    for (int i = 0; i < count; i++)
                    {
                        long id = response.GetNextParameter<long>();
                        knownIDs.Add(id);
                    }
                    cursor = response.GetNextParameter<string>();
                    if (count > 0)
                    {
                        getPlayerIDsResearchPage(cursor, knownIDs, playerIDDataFile, callback);
                    }
                    else
                    {
                        // Create makes or truncates the file, so the cache is rewritten in full in
                        // the layout the reader expects: cursor line first, then one ID per line.
                        using (StreamWriter writer = new StreamWriter(playerIDDataFile.Create(), Encoding.UTF8))
                        {
                            writer.WriteLine(cursor);
                            foreach (long id in knownIDs)
                            {
                                writer.WriteLine(id);
                            }
                        }
                        callback(ZalnenorStatusCode.OK, knownIDs);
                    }
				}else{
					Debug.LogError("Could not fetch player ids: " + serverResult);
					callback(serverResult, knownIDs);
				}
			});
		}

        /// <summary>
        /// On OK the reply's single byte array goes to the callback; otherwise the callback gets
        /// null. The callback runs directly, not through Loom.
        /// </summary>
        public void getUserSettings(User user, getUserSettingsCallback callback)
        {
            ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.GET_GAME_SETTINGS);

            request.AddParameter(user.AuthToken);

            Send(user, request, (response, serverResult) =>
            {
                if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
		        {
			        callback(ZalnenorStatusCode.NoConnection, null);
			        return;
		        }

                if (serverResult == ZalnenorStatusCode.OK)
                {
                    byte[] data = response.GetNextParameter<byte[]>();
                    callback(ZalnenorStatusCode.OK, data);
                }
                else
                {
                    Debug.LogWarning("Could not fetch user settings: " + serverResult);
                    callback(serverResult, null);
                }
            });
        }

        /// <summary>
        /// TooMuchData is logged with the blob's length, and every status is passed on as it came.
        /// The callback runs directly, not through Loom.
        /// </summary>
        public void setUserSettings(User user, byte[] data, setUserSettingsCallback callback)
        {
            ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.SET_GAME_SETTINGS);

            request.AddParameter(user.AuthToken);
            request.AddParameter(data);

            Send(user, request, (response, serverResult) =>
            {
                if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
		        {
			        callback(ZalnenorStatusCode.NoConnection);
			        return;
		        }

                if (serverResult == ZalnenorStatusCode.OK)
                {
                    callback(ZalnenorStatusCode.OK);
                }
                else if (serverResult == ZalnenorStatusCode.TooMuchData)
                {
                    Debug.LogError("Too much user settings data! " + data.Length);
                    callback(serverResult);
                }
                else {
                    Debug.LogWarning("Could not send user settings: " + serverResult);
                    callback(serverResult);
                }
            });
        }

		/// <summary>
		/// A null email is sent as an empty string so the fields after it keep their positions. The
		/// locale follows, then the group count and one ID and rights value pair per group.
		/// rightsTypes must have at least as many entries as groupIDs, since it is indexed
		/// alongside it. An OK reply carries the share's auth code.
		/// </summary>
		public void SharePlayerGroup (User user, string sharerName, List<long> groupIDs, List<GroupRightsType> rightsTypes, string targetEmail, SharePlayersCallback callback)
		{
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.SHARE_PLAYERGROUP);
			request.AddParameter(user.AuthToken);
			request.AddParameter(sharerName);
			if (targetEmail == null) {
				request.AddParameter(string.Empty);
			} else {
				request.AddParameter(targetEmail);
			}
			request.AddParameter(LaunchConfig.Instance.Locale.ToString());
			request.AddParameter (groupIDs.Count);
			for (int i = 0; i < groupIDs.Count; i++) {
				request.AddParameter (groupIDs [i]);
				request.AddParameter ((int)rightsTypes[i]);
			}

			Send(user, request, (response, serverResult) => {
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.NoConnection, null);
					});
					return;
				}

				if (serverResult == ZalnenorStatusCode.OK) {
					string authCode = response.GetNextParameter<string> ();
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.OK, authCode);
					});
				}
				else if (serverResult == ZalnenorStatusCode.InsufficientRights) {
					Debug.LogError("No rights to group!");
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, null);
					});
				}
				else if (serverResult == ZalnenorStatusCode.InvalidEmail) {
					Debug.LogError("Invalid email address!");
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, null);
					});
				}
				else {
					Debug.LogWarning("Could not share player group: " + serverResult);
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, null);
					});
				}
			});
		}

		/// <summary>
		/// Same layout as SharePlayerGroup, but with player IDs and no rights values. A refusal
		/// other than the two named ones may carry a message string, which is logged when present.
		/// </summary>
		public void SharePlayers (User user, string sharerName, List<long> playerIDs, string targetEmail, SharePlayersCallback callback)
		{
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.SHARE_PLAYERS);
			request.AddParameter(user.AuthToken);
			request.AddParameter(sharerName);
			if (targetEmail == null) {
                request.AddParameter(string.Empty);
			}
			else {
			    request.AddParameter(targetEmail);
			}
			request.AddParameter (LaunchConfig.Instance.Locale.ToString());
			request.AddParameter (playerIDs.Count);
			foreach (long playerID in playerIDs) {
				request.AddParameter (playerID);
			}

			Send(user, request, (response, serverResult) => {
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.NoConnection, null);
					});
					return;
				}

				if (serverResult == ZalnenorStatusCode.OK) {
					string authCode = response.GetNextParameter<string> ();
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.OK, authCode);
					});
				}
                else if (serverResult == ZalnenorStatusCode.InsufficientRights) {
                    Debug.LogError("No rights to player");
                    Loom.QueueOnMainThread(() => {
                        callback(serverResult, null);
                    });
                }
                else if (serverResult == ZalnenorStatusCode.InvalidEmail) {
                    Debug.LogError("Invalid email address!");
                    Loom.QueueOnMainThread(() => {
                        callback(serverResult, null);
                    });
                }
                else {
                    string message = null;
                    if (response.HasMoreParameters) {
					    message = response.GetNextParameter<string>();
					}
                    Debug.LogWarning("Could not share players: " + serverResult + ", " + message);
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, null);
					});
				}
			});
		}

		/// <summary>
		/// Each record holds sharer name, target email, auth code and a type tag. Tag
		/// PENDING_SHARES is followed by a count and group names, and tag 2 by a count and player
		/// names. A record with any other tag is not added to the list.
		/// </summary>
		public void ListPendingShares (User user, string authCode, ListPendingSharesCallback callback)
		{
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.LIST_PENDING_SHARES);
			request.AddParameter(user.AuthToken);
			request.AddParameter(authCode);

			Send(user, request, (response, serverResult) => {
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.NoConnection, null);
					});
					return;
				}

				if (serverResult == ZalnenorStatusCode.OK) {
					int count = response.GetNextParameter<int>();
					List<PendingShare> shares = new List<PendingShare>(count);
					for(int i = 0; i < count; i++) {
						PendingShare share = new PendingShare();
						share.sharerName = response.GetNextParameter<string>();
						share.targetEmail = response.GetNextParameter<string>();
						share.authCode = response.GetNextParameter<string>();
						byte dataType = response.GetNextParameter<byte>();
						if (dataType == PENDING_SHARES) {
							int groupCount = response.GetNextParameter<int>();
							share.groupNames = new List<string>(groupCount);
							for(int n = 0; n < groupCount; n++) {
								share.groupNames.Add(response.GetNextParameter<string>());
							} 
						} else if (dataType == 2) {
							int playerCount = response.GetNextParameter<int>();
							share.playerNames = new List<string>(playerCount);
							for(int n = 0; n < playerCount; n++) {
								share.playerNames.Add(response.GetNextParameter<string>());
							} 
						} else {
							continue;
						}
						shares.Add(share);
					}

					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.OK, shares);
					});
				}
				else if (serverResult == ZalnenorStatusCode.InvalidUserID) {
					Debug.LogError("User ID mismatch!");
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, null);
					});
				}
				else {
					Debug.LogWarning("Could not fetch pending shares: " + serverResult);
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, null);
					});
				}
			});
		}

		/// <summary>
		/// Lists the shares this user created, using the same record layout and tags as
		/// ListPendingShares but with no auth code in the request.
		/// </summary>
		public void ListCreatedShares (User user, ListPendingSharesCallback callback)
		{
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.LIST_CREATED_SHARES);
			request.AddParameter(user.AuthToken);

			Send(user, request, (response, serverResult) => {
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.NoConnection, null);
					});
					return;
				}

				if (serverResult == ZalnenorStatusCode.OK) {
					int count = response.GetNextParameter<int>();
					List<PendingShare> shares = new List<PendingShare>(count);
					for(int i = 0; i < count; i++) {
						PendingShare share = new PendingShare();
						share.sharerName = response.GetNextParameter<string>();
						share.targetEmail = response.GetNextParameter<string>();
						share.authCode = response.GetNextParameter<string>();
						byte dataType = response.GetNextParameter<byte>();
						if (dataType == PENDING_SHARES) {
							int groupCount = response.GetNextParameter<int>();
							share.groupNames = new List<string>(groupCount);
							for(int n = 0; n < groupCount; n++) {
								share.groupNames.Add(response.GetNextParameter<string>());
							} 
						} else if (dataType == 2) {
							int playerCount = response.GetNextParameter<int>();
							share.playerNames = new List<string>(playerCount);
							for(int n = 0; n < playerCount; n++) {
								share.playerNames.Add(response.GetNextParameter<string>());
							} 
						} else {
							continue;
						}
						shares.Add(share);	
					}

					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.OK, shares);
					});
				}
				else if (serverResult == ZalnenorStatusCode.InvalidUserID) {
					Debug.LogError("User ID mismatch!");
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, null);
					});
				}
				else {
					Debug.LogWarning("Could not fetch pending shares: " + serverResult);
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, null);
					});
				}
			});
		}

		/// <summary>
		/// OK echoes the accept flag back to the callback, and every failure reports false.
		/// </summary>
		public void ConfirmShare (User user, string authCode, bool accept, ConfirmShareCallback callback)
		{
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.CONFIRM_SHARE);
			request.AddParameter(user.AuthToken);
			request.AddParameter(authCode);
			request.AddParameter (accept);

			Send(user, request, (response, serverResult) => {
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.NoConnection, false);
					});
					return;
				}

				if (serverResult == ZalnenorStatusCode.OK) {
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.OK, accept);
					});
				}
				else if (serverResult == ZalnenorStatusCode.InvalidAuthCode) {
					Debug.LogError("Invalid auth code!");
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, false);
					});
				}
				else if (serverResult == ZalnenorStatusCode.InvalidUserID) {
					Debug.LogError("Invalid user ID!");
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, false);
					});
				}
				else {
					Debug.LogWarning("Could not confirm share: " + serverResult);
					Loom.QueueOnMainThread(()=> {
						callback(serverResult, false);
					});
				}
			});
		}

		/// <summary>
		/// Only the status comes back, and it goes through the main thread.
		/// </summary>
		public void SetPlayerPIN (User user, long playerID, string playerPIN, SetPINCallback callback) {
			ZalnenorRequestPacket request = new ZalnenorRequestPacket(ZalnenorServerCommands.SET_PLAYER_PIN);
			request.AddParameter(user.AuthToken);
			request.AddParameter(playerID);
			request.AddParameter(playerPIN);

			Send(user, request, (response, serverResult) => {
				if(response == null || serverResult == ZalnenorStatusCode.NoConnection)
				{
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.NoConnection);
					});
					return;
				}

				if (serverResult == ZalnenorStatusCode.OK) {
					Loom.QueueOnMainThread(()=> {
						callback(ZalnenorStatusCode.OK);
					});
				}
				else {
					Debug.LogWarning("Could not change player PIN: " + serverResult);
					Loom.QueueOnMainThread(()=> {
						callback(serverResult);
					});
				}
			});
		}

        public delegate void getPlayerIDsResearchCallback (ZalnenorStatusCode result, HashSet<long> players);
		public delegate void ValidateCallback (ZalnenorStatusCode result);
		public delegate void AddPlayerGroupCallback (ZalnenorStatusCode result, string groupName, long groupID);										
		public delegate void UpdatePlayerGroupCallback (ZalnenorStatusCode result, PlayerGroup group);
		public delegate void RemovePlayerGroupCallback (ZalnenorStatusCode result, PlayerGroup group);
		public delegate void AddRemovePlayersToGroupCallback (ZalnenorStatusCode result, PlayerGroup updatedGroup);
		/// <summary>
		/// oldID is the player's ID at send time and newPlayerID the ID from the server; the two
		/// are equal on every failure.
		/// </summary>
		public delegate void RegisterPlayerCallback (ZalnenorStatusCode result, Player player, long oldID, long newPlayerID);
		public delegate void GetGroupsAndPlayersCallback (ZalnenorStatusCode result, byte statusByte, List<Player> players, List<ProtoPlayerGroupRights> rights);
		public delegate void GetPlayersCallback (ZalnenorStatusCode result, List<long> playerIDs, List<DateTime> serverTimeStamps);
		public delegate void GetPlayerProfilesCallback (ZalnenorStatusCode result, List<Player> updatedPlayers);
		public delegate void GetResearchCodesCallback (ZalnenorStatusCode result, List<string> researchCodes);
		/// <summary>
		/// Version, timestamp and points for the local side, then the same three for the server. A
		/// server version of 0 with DateTime.MinValue means the server's values are not known.
		/// </summary>
		public delegate void SetGameStateCallback (ZalnenorStatusCode result, Player player, int localDataVersion, DateTime localDataTimeStamp, long localZalnenorPoints, int serverDataVersion, DateTime serverDataTimeStamp, long serverGraphopoints);
		public enum GetGameStateResult {
			succeeded,
			connectiondown,
			otherfailure
		};
		public delegate void GetGameStateCallback (ZalnenorStatusCode result, Player player);
		public delegate void GetPlayerTokenCallback (ZalnenorStatusCode result, User user);	

		public delegate void SharePlayersCallback (ZalnenorStatusCode result, string authCode);
		public delegate void ListPendingSharesCallback (ZalnenorStatusCode result, List<PendingShare> shares);
		public delegate void ConfirmShareCallback (ZalnenorStatusCode result, bool accepted);
		public delegate void SetPINCallback (ZalnenorStatusCode result);

        public delegate void getUserSettingsCallback (ZalnenorStatusCode result, byte[] data);
        public delegate void setUserSettingsCallback (ZalnenorStatusCode result);

		/// <summary>
		/// False when no instance exists; otherwise it reflects the base class's IsProcessing.
		/// </summary>
		public static bool InstanceProcessing { get { return connection != null && connection.IsProcessing; } }

		/// <summary>
		/// Clears the static reference, so Instance returns null and hasInstance and
		/// ConnectionAvailable become false. CreateNewInstance must run again before requests can
		/// go through Instance.
		/// </summary>
		public override void ShutDown ()
		{
			connection = null;
		}
	}
}
