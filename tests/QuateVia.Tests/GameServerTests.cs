/*
 * Starts the game signed in as "anna" against a StandInServer on a port the OS chose, and makes
 * each GameServer call through Call, which steps engine frames until the callback arrives.
 * Callbacks pass the values a test needs to Done, and the test reads them back by position from
 * the object array. Players are registered through the server and then loaded after a group and
 * player fetch, so the tests check both the server's answers and the local group and player files.
 * On dispose, GameServer is shut down before the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QuateVia.avatar;
using QuateVia.connection;
using QuateVia.files;
using QuateVia.GameServerStandIn;
using QuateVia.Host;
using QuateVia.player;
using QuateVia.playerselector;
using QuateVia.Protobuf.User;
using QuateVia.user;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Code = QuateVia.connection.ZalnenorStatusCode;

namespace QuateVia.Tests
{
	/// <summary>
	/// The calls of GameServer, per family, from the game started with --server against the stand-in
	/// game server on a free loopback port, and the rules and error paths they rest on.
	/// </summary>
	[Collection("Engine")]
	public class GameServerTests : EngineTest
	{
		/// <summary>
		/// Each callback passes the values it wants through this delegate, and Call keeps them as
		/// the result array.
		/// </summary>
		private delegate void Done(params object[] values);

		/// <summary>
		/// Port 0 lets the OS pick a free port, and server.Port gives the one chosen.
		/// </summary>
		private readonly StandInServer server = StandInServer.Start(0);
		private GameServer gs;
		private User user;

		public override void Dispose()
		{
			// Instance is null when a test never reached Start; the client is stopped before its
			// server is disposed.
			GameServer.Instance?.ShutDownAndWaitToFinish();
			server.Dispose();
			base.Dispose();
		}

		private void Start(string url = null)
		{
			// A null url means the running StandInServer; the no-connection test passes the port
			// of a server that is already disposed.
			StartHost(new HostOptions { Edition = "KirjaintenAanne", Account = "anna", ServerURL = url ?? "http://127.0.0.1:" + server.Port + "/" });
			gs = GameServer.Instance;
			user = UserHandler.Instance.CurrentUser;
			// This empty network call posts its callback back to the main thread, and Start
			// returns only once it has come back.
			Call(done => gs.QueueNetworkCall(() => Loom.QueueOnMainThread(() => done())));
		}

		/// <summary>Makes a call and runs frames until it calls back; returns what it called back with.</summary>
		private static object[] Call(Action<Done> call)
		{
			object[] result = null;
			// The callback may run off the main thread, so the result is written and read with
			// Volatile.
			call(values => Volatile.Write(ref result, values));
			// At most 3000 steps with a 1 ms sleep each, so a callback that never arrives fails
			// the NotNull assert after a few seconds.
			for (int i = 0; i < 3000 && Volatile.Read(ref result) == null; i++)
			{
				EngineHost.Step();
				Thread.Sleep(1);
			}
			Assert.NotNull(result);
			// Any exception the engine recorded while waiting also fails the call.
			Assert.Empty(EngineHost.Exceptions);
			return result;
		}

		/// <summary>Registers a player to the server and loads it the way the selector does.</summary>
		private Player Register(string name, params long[] groups)
		{
			// The local id -9 is used only until the server answers with the new id.
			Player local = new Player(-9) { playerName = name, createdTimeStamp = DateTime.UtcNow, passCode = "0000" };
			local.avatarSettings = new PlayerAvatarSettings(-9, local.gender);
			object[] r = Call(done => gs.RegisterPlayer(local, groups.ToList(), (s, p, oldID, newID) => done(s, newID)));
			Assert.Equal(Code.OK, r[0]);
			// The group and player fetch comes before LoadPlayer so the registered player can be
			// loaded under the id the server gave.
			Assert.Equal(Code.OK, Call(done => gs.GetGroupsAndPlayers((s, b, players, rights) => done(s)))[0]);
			return PlayerHandler.LoadPlayer((long)r[1]);
		}

		[Fact]
		public void ASignedInUsersSelectorListsThePlayersFromTheServerWithoutAWarningAndThePlayerManagerButtonWaitsForThem()
		{
			Start();
			// Only the first of the two players goes into "Class 1".
			long group = (long)Call(done => gs.AddPlayerGroup("Class 1", (s, name, id) => done(id)))[0];
			Register("Aino", group);
			Register("Eero");
			SceneManager.LoadScene("PlayerSelector");
			EngineHost.RunFrames(1);
			// Right after the scene loads the server's answer is still pending: the selector
			// waits, and the player manager button stays disabled until AwaitServers.
			Assert.True(GameModule.FindModule<PlayerSelector>().MustWaitForPlayerLoad());
			Assert.False(Find("Canvas/PlayerManagerButton").GetComponent<Button>().interactable);
			Commands.AwaitServers();
			// An empty search term lists both players.
			Assert.Equal(2, GameModule.FindModule<PlayerSelector>().UpdateSearchTerm("", false));
			Assert.NotNull(Commands.Find("Canvas/PlayerList/Eero"));
			Assert.True(Find("Canvas/PlayerManagerButton").GetComponent<Button>().interactable);
			Assert.Equal("anna", Find("Canvas/LoggedUserName/userName").GetComponent<TMPro.TMP_Text>().text);
			// Signed in with a reachable server, no warning shows next to the user name.
			Assert.False(Shown("Canvas/LoggedUserName/warnings/warning"));

			// The group chosen is still listed when the selector, opened again, has the groups anew.
			Run("choose Canvas/PlayerGroupList/groupsDropdown 1", "scene PlayerSelector");
			Commands.AwaitServers();
			Assert.Equal(1, GameModule.FindModule<PlayerSelector>().UpdateSearchTerm("", false));
		}

		[Fact]
		public void GroupsAreAddedFilledListedAndRemovedWithTheLocalFilesFollowing()
		{
			Start();
			Assert.NotNull(AuthServer.Instance);
			object[] added = Call(done => gs.AddPlayerGroup("Class 1", (s, name, id) => done(s, id)));
			long groupID = (long)added[1];
			Assert.Equal(Code.OK, added[0]);
			// Adding a group also writes its local file under the id the server gave.
			Assert.Equal("Class 1", PlayerGroup.LoadPlayerGroup(groupID).groupName);
			Player anna = Register("Anna");

			object[] r = Call(done => gs.AddRemovePlayersToGroup(new List<Player> { anna }, groupID, (s, g) => done(s, g), true));
			Assert.Equal(Code.OK, r[0]);
			Assert.True(PlayerGroup.LoadPlayerGroup(groupID).ContainsPlayerID(anna.playerID));

			user.CurrentGroup = PlayerGroup.LoadPlayerGroup(groupID);
			// Asked for by name, the group's player ids each come with one time.
			r = Call(done => gs.GetPlayersOfGroup("Class 1", true, (s, ids, times) => done(s, ids, times)));
			Assert.Equal(new List<long> { anna.playerID }, r[1]);
			Assert.Single((List<DateTime>)r[2]);

			// A group with the same id and no players; updating the group with it empties the
			// group.
			PlayerGroup emptied = new PlayerGroup(groupID, "Class 1");
			Assert.Equal(Code.OK, Call(done => gs.UpdatePlayerGroup(emptied, (s, g) => done(s)))[0]);
			r = Call(done => gs.GetGroupsAndPlayers((s, b, players, rights) => done(s, players, rights)));
			// The rights list holds groups -1 and -2 before the new one, and Anna, now out of
			// Class 1, is still in group -1.
			Assert.Equal(new long[] { -1, -2, groupID }, ((List<ProtoPlayerGroupRights>)r[2]).Select(g => g.groupID));
			Assert.Equal(0, PlayerGroup.LoadPlayerGroup(groupID).count);
			Assert.True(PlayerGroup.LoadPlayerGroup(-1).ContainsPlayerID(anna.playerID));

			Assert.Equal(Code.OK, Call(done => gs.RemovePlayerGroup(emptied, (s, g) => done(s)))[0]);
			Assert.DoesNotContain(user.playerGroupRights, g => g.groupID == groupID);
			// Once removed, the group is no longer among the user's, so removing it again is
			// refused.
			Assert.Equal(Code.InsufficientRights, Call(done => gs.RemovePlayerGroup(emptied, (s, g) => done(s)))[0]);
			// A refused add calls back with its status and no group.
			r = Call(done => gs.AddRemovePlayersToGroup(new List<Player> { anna }, groupID, (s, g) => done(s, g), true));
			Assert.Equal(new object[] { Code.InsufficientRights, null }, r);
		}

		[Fact]
		public void PlayersGetProfilesResearchCodesAndPINsFromTheServer()
		{
			Start();
			Player anna = Register("Anna");
			object[] r = Call(done => gs.UpdatePlayerProfiles(new List<Player> { anna }, (s, players) => done(s, players)));
			Assert.Equal(Code.OK, r[0]);
			// The profile update leaves the registered name and pass code unchanged.
			Assert.Equal("Anna", anna.playerName);
			Assert.Equal("0000", anna.passCode);

			r = Call(done => gs.GetResearchCodes(new List<long> { anna.playerID }, (s, codes) => done(s, codes)));
			string code = ((List<string>)r[1]).Single();
			// A research code the server gave validates; an unknown code and a player outside the
			// user's rights are refused.
			Assert.Equal(Code.OK, Call(done => gs.ValidatePlayerCode(user, code, s => done(s)))[0]);
			Assert.Equal(Code.InvalidAuthCode, Call(done => gs.ValidatePlayerCode(user, "NOCODE", s => done(s)))[0]);
			Assert.Equal(Code.InsufficientRights, Call(done => gs.GetResearchCodes(new List<long> { 999 }, (s, codes) => done(s)))[0]);
			r = Call(done => gs.getPlayerIDsResearch((s, ids) => done(s, ids)));
			Assert.Equal(new[] { anna.playerID }, ((HashSet<long>)r[1]).ToArray());
			// The ids of players with research codes are also written to a file in the data folder
			// named after the edition.
			Assert.Contains(anna.playerID.ToString(), File.ReadAllLines(Path.Combine(dataFolder, "playerids_KirjaintenAanne.txt")));

			// A PIN set for Anna becomes the pass code the next profile update brings back; a
			// player id that is not the user's is refused.
			Assert.Equal(Code.OK, Call(done => gs.SetPlayerPIN(user, anna.playerID, "1234", s => done(s)))[0]);
			Assert.Equal(Code.InsufficientRights, Call(done => gs.SetPlayerPIN(user, 999, "1234", s => done(s)))[0]);
			Call(done => gs.UpdatePlayerProfiles(new List<Player> { anna }, (s, players) => done(s)));
			Assert.Equal("1234", anna.passCode);
		}

		[Fact]
		public void GameStateIsSetOnlyWhenNewerAndConflictsWithANewerServerState()
		{
			Start();
			Player anna = Register("Anna");
			anna.avatarSettings = new PlayerAvatarSettings(anna.playerID, anna.gender);
			anna.LoadLocalPlayerProgress();
			anna.LoadLocalAnalysisData();
			anna.progress.SetSetting(ProgressID.LevelsFile, "first");
			anna.LocalZalnenorPoints = 10;
			// The callback gets eight values; these tests use the status and, on a conflict, the
			// server's points.
			object[] r = Call(done => gs.SetGameState(anna, (s, p, v, t, lp, sv, st, sp) => done(s)));
			Assert.Equal(Code.OK, r[0]);
			// Accepted points also update ServerZalnenorPoints.
			Assert.Equal(10, anna.ServerZalnenorPoints);
			// Nothing has changed since the last upload, so a second upload answers
			// NoNewPlayerData.
			Assert.Equal(Code.NoNewPlayerData, Call(done => gs.SetGameState(anna, (s, p, v, t, lp, sv, st, sp) => done(s)))[0]);

			// Data built on an older server state conflicts, unless forced.
			DateTime uploaded = anna.LoadedServerDataTimeStamp;
			// Moving the loaded server time stamp a minute before the upload makes the new data
			// look built on an older state; the answer carries the server's 10 points as a long.
			anna.LoadedServerDataTimeStamp = uploaded.AddMinutes(-1);
			anna.LocalZalnenorPoints = 20;
			r = Call(done => gs.SetGameState(anna, (s, p, v, t, lp, sv, st, sp) => done(s, sp)));
			Assert.Equal(new object[] { Code.GameStateConflict, 10L }, r);
			// The trailing true forces the upload despite the conflict.
			Assert.Equal(Code.OK, Call(done => gs.SetGameState(anna, (s, p, v, t, lp, sv, st, sp) => done(s), true))[0]);
		}

		[Fact]
		public void GameStateIsTakenFromTheServerOnlyWhenItIsNewer()
		{
			Start();
			Player anna = Register("Anna");
			// After the fetch, the loaded server time stamp equals the one the player already
			// knew.
			anna.CurrentKnownServerDataTimeStamp = DateTime.UtcNow;
			Assert.Equal(Code.OK, Call(done => gs.GetGameState(anna, (s, p) => done(s)))[0]);
			Assert.Equal(anna.CurrentKnownServerDataTimeStamp, anna.LoadedServerDataTimeStamp);

			anna.avatarSettings = new PlayerAvatarSettings(anna.playerID, anna.gender);
			anna.progress.SetSetting(ProgressID.LevelsFile, "server");
			anna.LocalZalnenorPoints = 50;
			Call(done => gs.SetGameState(anna, (s, p, v, t, lp, sv, st, sp) => done(s)));

			// Local data with more points stays.
			anna.progress.SetSetting(ProgressID.LevelsFile, "local");
			anna.LocalZalnenorPoints = 60;
			// Resetting the loaded time stamp makes the server's state newer, so the fetch
			// compares the two: 60 local points beat the server's 50, and the local data stays.
			anna.LoadedServerDataTimeStamp = DateTime.MinValue;
			Call(done => gs.GetGameState(anna, (s, p) => done(s)));
			Assert.Equal("local", anna.progress.GetSetting(ProgressID.LevelsFile, ""));

			anna.LocalZalnenorPoints = 40;
			// With 40 local points the server's 50 win, and the server's levels file setting and
			// points replace the local ones.
			anna.LoadedServerDataTimeStamp = DateTime.MinValue;
			Call(done => gs.GetGameState(anna, (s, p) => done(s)));
			Assert.Equal("server", anna.progress.GetSetting(ProgressID.LevelsFile, ""));
			Assert.Equal(50, anna.LocalZalnenorPoints);
		}

		[Fact]
		public void MinilogsAreSentToTheSynchedFolderAndDownloadedBackOnlyWhenTheServerHasNewer()
		{
			Start();
			Player anna = Register("Anna");
			DirectoryInfo unsynched = DataStorage.Instance.GetPlayerGameDir(anna.playerID, "minilogs");
			DirectoryInfo synched = DataStorage.Instance.GetPlayerGameDir(anna.playerID, "minilogs_synched");
			// The logs are named 1000, 2000 and 3000.
			for (int i = 1; i <= 3; i++)
				File.WriteAllText(Path.Combine(unsynched.FullName, i + "000.minilog"), "log " + i);

			Assert.Equal(Code.OK, Call(done => gs.SendMinilogs(anna, (s, p) => done(s)))[0]);
			// Sending moves every log out of the unsynched folder; the synched copies are then
			// deleted so the download must bring them back.
			Assert.Empty(unsynched.GetFiles());
			foreach (FileInfo file in synched.GetFiles())
				file.Delete();

			object[] r = Call(done => gs.GetLogs(anna, null, (s, p, cursor) => done(s, cursor)));
			// The cursor comes back as "3", each log returns with its text, and the newest log's
			// name, 3000, is kept as LatestDownloadedMinilog's ticks.
			Assert.Equal(new object[] { Code.OK, "3" }, r);
			Assert.Equal("log 2", File.ReadAllText(Path.Combine(synched.FullName, "2000.minilog")));
			Assert.Equal(3000, anna.LatestDownloadedMinilog.Ticks);

			// The server's latest log is the newest log's own time, so after the profile update all is here.
			Call(done => gs.UpdatePlayerProfiles(new List<Player> { anna }, (s, p) => done(s)));
			Assert.Equal(Code.NoNeedToDownloadLogs, Call(done => gs.GetLogs(anna, "3", (s, p, cursor) => done(s)))[0]);
		}

		[Fact]
		public void PlayerTokensAndUserSettingsAndTheTokenRetryLimit()
		{
			Start();
			Player anna = Register("Anna");
			Assert.Equal(Code.OK, Call(done => gs.GetPlayerToken(user, (s, u) => done(s)))[0]);
			// The player token allows exactly the one registered player.
			Assert.Equal(new[] { anna.playerID }, user.playerToken.allowedPlayerIDs);

			// With no settings saved yet, the call answers OK with null data.
			Assert.Equal(new object[] { Code.OK, null }, Call(done => gs.getUserSettings(user, (s, data) => done(s, data))));
			Assert.Equal(Code.OK, Call(done => gs.setUserSettings(user, new byte[] { 7 }, s => done(s)))[0]);
			Assert.Equal(new byte[] { 7 }, Call(done => gs.getUserSettings(user, (s, data) => done(data)))[0]);
			// One byte over the server's limit is refused with TooMuchData.
			Assert.Equal(Code.TooMuchData, Call(done => gs.setUserSettings(user, new byte[StandInServer.MaxSettingsBytes + 1], s => done(s)))[0]);

			// A user without a token is refused; after four refusals the client stops asking.
			User signedOut = new User { AuthToken = "" };
			for (int i = 0; i < 4; i++)
				Assert.Equal(Code.InvalidUserID, Call(done => gs.GetPlayerToken(signedOut, (s, u) => done(s)))[0]);
			// The fifth call answers UnknownFailure instead of the server's InvalidUserID.
			Assert.Equal(Code.UnknownFailure, Call(done => gs.GetPlayerToken(signedOut, (s, u) => done(s)))[0]);
		}

		[Fact]
		public void SharesAreMadeListedAndConfirmedByAnotherAccount()
		{
			Start();
			long groupID = (long)Call(done => gs.AddPlayerGroup("Class 1", (s, name, id) => done(id)))[0];
			Player anna = Register("Anna");
			List<long> annaOnly = new List<long> { anna.playerID };
			// Sharing returns a code, and the player share and the group share each get their own
			// code.
			object[] r = Call(done => gs.SharePlayers(user, "Teacher", annaOnly, "bob@school", (s, code) => done(s, code)));
			Assert.Equal(Code.OK, r[0]);
			string playerCode = (string)r[1];
			string groupCode = (string)Call(done => gs.SharePlayerGroup(user, "Teacher", new List<long> { groupID }, new List<GroupRightsType> { (GroupRightsType)1 }, "bob@school", (s, code) => done(code)))[0];
			// "bob" as an address is refused, as is a player outside the user's rights.
			Assert.Equal(Code.InvalidEmail, Call(done => gs.SharePlayers(user, "Teacher", annaOnly, "bob", (s, code) => done(s)))[0]);
			Assert.Equal(Code.InsufficientRights, Call(done => gs.SharePlayers(user, "Teacher", new List<long> { 999 }, "bob@school", (s, code) => done(s)))[0]);

			// The user's created shares list the player share first and then the group share,
			// showing names rather than ids.
			List<PendingShare> created = (List<PendingShare>)Call(done => gs.ListCreatedShares(user, (s, shares) => done(shares)))[0];
			Assert.Equal(new[] { "Anna" }, created[0].playerNames);
			Assert.Equal(new[] { "Class 1" }, created[1].groupNames);
			// The sharer cannot list its own share as pending.
			Assert.Equal(Code.InvalidUserID, Call(done => gs.ListPendingShares(user, playerCode, (s, shares) => done(s)))[0]);

			// A second account with its own token starts with no players.
			User bob = new User { AuthToken = "token-bob" };
			Call(done => gs.GetPlayerToken(bob, (s, u) => done(s)));
			Assert.Empty(bob.playerToken.allowedPlayerIDs);
			PendingShare pending = ((List<PendingShare>)Call(done => gs.ListPendingShares(bob, playerCode, (s, shares) => done(shares)))[0]).Single();
			Assert.Equal("Teacher", pending.sharerName);
			Assert.Equal(new object[] { Code.OK, true }, Call(done => gs.ConfirmShare(bob, playerCode, true, (s, accepted) => done(s, accepted))));
			// A confirmed code cannot be used again, and declining the group share still answers
			// OK.
			Assert.Equal(Code.InvalidAuthCode, Call(done => gs.ConfirmShare(bob, playerCode, true, (s, accepted) => done(s)))[0]);
			Assert.Equal(Code.OK, Call(done => gs.ConfirmShare(bob, groupCode, false, (s, accepted) => done(s)))[0]);
			Call(done => gs.GetPlayerToken(bob, (s, u) => done(s)));
			// Only the accepted player share gives bob access, so he now has Anna alone.
			Assert.Equal(annaOnly, bob.playerToken.allowedPlayerIDs);
		}

		[Fact]
		public void CallsAnswerNoConnectionWhenNothingListensAndTheSelectorWarns()
		{
			// The port is kept and the server disposed, so the client points at a port where
			// nothing listens.
			int port = server.Port;
			server.Dispose();
			Start("http://127.0.0.1:" + port + "/");
			Assert.Equal(Code.NoConnection, Call(done => gs.AddPlayerGroup("Class 1", (s, name, id) => done(s)))[0]);
			Assert.Equal(Code.NoConnection, Call(done => gs.getUserSettings(user, (s, data) => done(s)))[0]);
			// After the failed calls the client marks the connection unavailable and the
			// selector's warning shows; token requests answer NoConnection as well.
			Assert.False(GameServer.ConnectionAvailable);
			Assert.True(Shown("Canvas/LoggedUserName/warnings/warning"));
			Assert.Equal(Code.NoConnection, Call(done => gs.GetPlayerToken(user, (s, u) => done(s)))[0]);
		}
	}
}
