using System.Collections.Generic;
using QuateVia.connection;
using QuateVia.player;
using QuateVia.Protobuf.User;
using QuateVia.user;
using UnityEngine;

namespace QuateVia.playerselector
{
	/// <summary>
	/// The module of the player selector scene, which lists the players of the user's current group
	/// to choose from, except the archived ones. A signed-in user's groups and players are loaded
	/// from the server first.
	/// </summary>
	public class PlayerSelector : GameModule
	{
		/// <summary>
		/// The list the players are shown in.
		/// </summary>
		public Transform playerList;

		/// <summary>
		/// The inactive entry copied for each player: a button that chooses the player, with the
		/// player's name in a text below it.
		/// </summary>
		public GameObject playerEntryModel;

		private readonly List<KeyValuePair<Player, GameObject>> entries = new List<KeyValuePair<Player, GameObject>>();
		private string searchTerm = "";
		private bool loadingPlayers = true;

		private void Start()
		{
			// Back in the selector, nobody plays until a player is chosen.
			PlayerHandler.CurrentPlayer = null;
			if (UserHandler.Instance.CurrentUser.isLocal || !GameServer.hasInstance)
			{
				ShowPlayers();
				return;
			}
			GameServer.Instance.GetGroupsAndPlayers(delegate(ZalnenorStatusCode result, byte statusByte, List<Player> players, List<ProtoPlayerGroupRights> rights)
			{
				if (result != ZalnenorStatusCode.OK)
				{
					Debug.LogWarning("Player groups could not be loaded: " + result);
					ShowPlayers();
					return;
				}
				GameServer.Instance.UpdatePlayerProfiles(players, delegate(ZalnenorStatusCode profilesResult, List<Player> updatedPlayers)
				{
					PlayerGroupList.PopulateListStatic();
					ShowPlayers();
				});
			});
		}

		/// <summary>
		/// True while loading the players must be waited for.
		/// </summary>
		public bool MustWaitForPlayerLoad()
		{
			return loadingPlayers;
		}

		/// <summary>
		/// Lists the players of the newly chosen group.
		/// </summary>
		public void PlayerGroupChanged(long groupID)
		{
			ShowPlayers();
		}

		private void ShowPlayers()
		{
			foreach (KeyValuePair<Player, GameObject> entry in entries)
			{
				Destroy(entry.Value);
			}
			entries.Clear();
			// The current group is read again, as saved by the scenes that change its players.
			User user = UserHandler.Instance.CurrentUser;
			user.CurrentGroup = user.LoadPlayerGroup(user.CurrentGroup.groupID) ?? user.CurrentGroup;
			foreach (Player player in user.CurrentGroup.iterablePlayers)
			{
				if (player != null && !PlayerManager.IsArchived(player.playerID))
				{
					Player chosen = player;
					GameObject entry = CreateListEntry(playerEntryModel, playerList, player.playerName, () => ChoosePlayer(chosen));
					entries.Add(new KeyValuePair<Player, GameObject>(player, entry));
				}
			}
			loadingPlayers = false;
			UpdateSearchTerm(searchTerm, false);
		}

		/// <summary>
		/// Makes the player the one who is playing, with their progress and overview loaded, and goes
		/// on to the map.
		/// </summary>
		private void ChoosePlayer(Player player)
		{
			if (player.progress == null)
			{
				player.LoadLocalPlayerProgress();
			}
			if (player.progressOverview == null)
			{
				player.LoadLocalProgressOverview();
			}
			PlayerHandler.CurrentPlayer = player;
			Debug.Log("Player " + player.playerName + " chosen");
			Game.Instance.ActivateModule(SceneName.GameMapScene);
		}

		/// <summary>
		/// Shows the listed players whose cleaned name contains the term, whatever its case, and
		/// returns the number of matches.
		/// </summary>
		public int UpdateSearchTerm(string term, bool userInitiated)
		{
			searchTerm = term;
			int matches = 0;
			foreach (KeyValuePair<Player, GameObject> entry in entries)
			{
				bool match = Player.CleanPlayerName(entry.Key.playerName).ToLowerInvariant().Contains(term.ToLowerInvariant());
				entry.Value.SetActive(match);
				if (match)
				{
					matches++;
				}
			}
			return matches;
		}
	}
}
