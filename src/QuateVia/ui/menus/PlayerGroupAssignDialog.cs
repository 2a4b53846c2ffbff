/*
 * Assigns players to player groups through a list of group toggles, in one of two modes. For
 * existing players it marks each group on, off or mixed by how many of SelectedPlayers it holds.
 * On confirm it adds or removes those players, saves each group and queues a server update. A
 * counter closes the dialog after every reply has arrived. For a new player it only writes the
 * chosen group IDs back into SelectedGroups. The entries list, isDirty and the reply counters are
 * shared between PopulateGroups, the toggle listeners, AssignPlayerGroups and the server callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuateVia.connection;
using QuateVia.player;
using QuateVia.user;
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
    public class PlayerGroupAssignDialog : BaseMenu
    {
        public enum GroupDialogType
        {
            PlayerGroupAssignment,
            NewPlayerGroupAssignment
        }
        
        [SerializeField]
        private GameObject groupItemModel;
        [SerializeField]
        private RectTransform groupsListContents;
        [SerializeField]
        [Header("Group assignment")]
        private Button assignGroupsButton;
        [SerializeField]
        private Button newGroupButton;
        [SerializeField]
        private GameObject assignmentInfoText;
        [SerializeField]
        private GameObject newPlayerInfoText;

        private bool showDefaultGroup = true;
        /// <summary>
        /// Set when any toggle is changed; if it stays false, confirming just closes the dialog.
        /// </summary>
        private bool isDirty = false;

        /// <summary>
        /// One entry per displayed group, in list order; later trimmed to the changed entries
        /// before saving.
        /// </summary>
        private List<PlayerGroupUIEntry> entries = new List<PlayerGroupUIEntry>();
        
        /// <summary>
        /// Count server replies and failed replies during one assignment run; both are reset before
        /// it starts.
        /// </summary>
        private int groupsUpdated = 0, groupsWithErrors = 0;
        
        private CanvasGroup canvasGroup;
        
        public PlayerGroupAssignDialog.GroupDialogType DialogPurpose { get; set; }
        
        /// <summary>
        /// List of players to assign the group to.
        /// </summary>
        public List<long> SelectedPlayers { get; set; }
        
        /// <summary>
        /// In new-player mode this list is read to preselect toggles and is rewritten on confirm
        /// with the chosen non-default group IDs.
        /// </summary>
        public List<long> SelectedGroups { get; set; }
        
        public bool ShowDefaultGroup
        {
            get { return this.showDefaultGroup; }
            set { this.showDefaultGroup = value; }
        }

        public bool ShouldSelectCurrentGroup { get; set; }

        public PlayerManager Manager { get; set; }

        private void Awake()
        {
            // The canvas group is used to block all input in the dialog while updates are running.
            canvasGroup = gameObject.AddOrGetComponent<CanvasGroup>();
        }

        internal override void OnShowMenu()
        {
            base.OnShowMenu();
            
            PopulateGroups();

            // Only one of the two info texts is shown, depending on the dialog's purpose.
            newPlayerInfoText.SetActive(DialogPurpose == GroupDialogType.NewPlayerGroupAssignment);
            
            assignGroupsButton.gameObject.SetActive(true);
            newGroupButton.gameObject.SetActive(true);
            
            assignmentInfoText.SetActive(DialogPurpose == GroupDialogType.PlayerGroupAssignment);
        }

        internal override void OnLeavingMenus()
        {
            base.OnLeavingMenus();
            
            // Clearing SelectedPlayers here means callers must set it again before each showing of
            // the assignment dialog.
            entries.Clear();
            SelectedPlayers = null;
        }

        private void PopulateGroups()
        {
            // Reset stuffs :)
            canvasGroup.interactable = true;
         
            // Destroy old items
            for (var c = groupsListContents.childCount - 1; c > 0; c--)
            {
                // The loop stops before index 0, so the first child of the list is kept while all
                // others are destroyed at once, before the new rows are added.
                DestroyImmediate(groupsListContents.GetChild(c).gameObject);
            }
            
            // The template must be active while it is cloned so the copies start active; it is
            // deactivated again at the end and on the early return.
            groupItemModel.SetActive(true);

            if (DialogPurpose == GroupDialogType.PlayerGroupAssignment)
            {
                if (SelectedPlayers == null || SelectedPlayers.Count <= 0)
                {
                    Debug.LogError("Tried to show player group assignment dialog with no SelectedPlayers set!");
                    groupItemModel.SetActive(false);
                    return;
                }
            }
            
            isDirty = false;
            entries.Clear();
            
            if (ShowDefaultGroup)
            {
                // The default group is added first so it heads the list; the later loop skips it
                // so it doesn't appear twice.
                PlayerGroup defaultGroup = UserHandler.Instance.CurrentUser.LoadDefaultGroup();
                AddGroup(defaultGroup);
            }

            List<PlayerGroup> groups = UserHandler.Instance.CurrentUser.GetAllPlayerGroups();
            // Sorts the remaining groups by name with string.CompareTo, which orders by the
            // current culture.
            groups.Sort((PlayerGroup a, PlayerGroup b) => { return a.groupName.CompareTo(b.groupName); });
            
            foreach (var group in groups)
            {
                if (group.isArchived) continue; // skip archived groups
                if (group.isDefault) continue; // skip default group - we already added it prior
                
                AddGroup(group);
            }
            
            groupItemModel.SetActive(false);
        }
        
        /// <summary>
        /// Clones the template row for one group, fills in its label, info text and toggle state,
        /// then adds it under the list contents and to entries.
        /// </summary>
        private void AddGroup(PlayerGroup group)
        {
            var groupObject = GameObject.Instantiate(groupItemModel);
            PlayerGroupUIEntry entry = groupObject.GetComponent<PlayerGroupUIEntry>();
            entry.Group = group;
            entry.SelectionChanged = false;
            
            if (group.isDefault)
            {
                entry.groupName.text = Language.Get("playerGroups_defaultGroupName");
            }
            else
            {
                entry.groupName.text = group.groupName;
            }
            
            entry.infoText.gameObject.SetActive(false);

            CustomCheckmarkToggle toggle = entry.toggle;
            if (DialogPurpose == GroupDialogType.PlayerGroupAssignment)
            {
                // Counts how many selected players are already in the group. For example, with 3
                // selected players of whom 2 are members, the toggle shows the mixed mark and the
                // info text is formatted with 2 and 3.
                int playersInGroup = 0;
                for (int i = 0; i < SelectedPlayers.Count; i++)
                {
                    long playerID = SelectedPlayers[i];
                    if (group.ContainsPlayerID(playerID)) playersInGroup++;
                }

                if (playersInGroup == 0)
                {
                    toggle.isOn = false;
                    toggle.ShowMixedValue = false;
                }
                else if (playersInGroup < SelectedPlayers.Count)
                {
                    toggle.isOn = false;
                    toggle.ShowMixedValue = true;

                    entry.infoText.text = string.Format(Language.Get("playerGroups_playerCountInfo"), playersInGroup, SelectedPlayers.Count);
                    entry.infoText.gameObject.SetActive(true);
                }
                else
                {
                    toggle.isOn = true;
                    toggle.ShowMixedValue = false;
                }
            }
            else
            {
                // In the non-assignment branch the info text shows the group's total player count
                // instead, and only when it is above zero.
                if (group.count > 0)
                {
                    entry.infoText.text = string.Format(Language.Get("playerGroups_playerCountInfoSimple"), group.count);
                    entry.infoText.gameObject.SetActive(true);
                }

                toggle.isOn = false;
                toggle.ShowMixedValue = false;

                // The default group can't be toggled off here; in new-player mode it is always on.
                if (group.isDefault)
                {
                    toggle.interactable = false;
                }
                
                if (DialogPurpose == GroupDialogType.NewPlayerGroupAssignment)
                {
                    if (group.isDefault)
                    {
                        toggle.isOn = true;
                    }
                    else
                    {
                        // A group is preselected if its ID is in SelectedGroups, or if it is the
                        // user's current group and ShouldSelectCurrentGroup is set.
                        if (SelectedGroups != null && SelectedGroups.Contains(group.groupID))
                        {
                            toggle.isOn = true;
                        }
                        else
                        {
                            toggle.isOn = false;
                        }
                        
                        // Select current group if set
                        if (ShouldSelectCurrentGroup && UserHandler.Instance.CurrentUser.CurrentGroup.groupID == group.groupID)
                        {
                            toggle.isOn = true;
                        }
                    }
                }
            }

            // The listener is added only after the toggle has its initial state, so setting isOn
            // above doesn't call GroupSelected and mark the row as changed.
            toggle.onValueChanged.AddListener((bool selected) => {
                GroupSelected(entry);
            });
            
            groupObject.transform.SetParent(groupsListContents, false);
            entries.Add(entry);
        }
        
        /// <summary>
        /// Called on every toggle change. It marks both the dialog and the row as changed, which
        /// FilterUnchangedEntries later checks.
        /// </summary>
        private void GroupSelected(PlayerGroupUIEntry entry)
        {
            if (entry.toggle.ShowMixedValue)
            {
                // If value was mixed and we changed it, clear the mixed checkmark so that players don't get confused
                entry.toggle.ShowMixedValue = false;
            }
            
            isDirty = true;
            entry.SelectionChanged = true;
        }

        /// <summary>
        /// When there is no player manager, it switches to the dialog menu named
        /// NewPlayerGroupDialog.
        /// </summary>
        public void CreateNewGroup()
        {
            if (Manager != null)
            {
                Manager.CreateNewPlayerGroup();
            }
            else
            {
                // Not started from player manager - use the generic new group dialog
                MenuManager.Instance.SwitchMenu("NewPlayerGroupDialog");
            }
        }
        
        /// <summary>
        /// Applies the toggles. In assignment mode, every changed group is updated for all selected
        /// players, saved to file and sent to the server, and the dialog closes from
        /// UpdateGroupsCallback. In new-player mode the chosen IDs are written to SelectedGroups
        /// and the dialog closes at once.
        /// </summary>
        public void AssignPlayerGroups()
        {
            if (!isDirty)
            {
                // No selections were made
                if (Game.IsDebugBuild)
                    Debug.Log("No changes made to groups.");
                BackToPreviousMenu();
                return;
            }

            // Block UI until it is complete
            canvasGroup.interactable = false;

            if (DialogPurpose == GroupDialogType.PlayerGroupAssignment)
            {
                // Filter unchanged entries
                FilterUnchangedEntries();
            }

            // If filtering left no changed groups, the dialog just goes back without showing a
            // progress dialog.
            if (entries.Count > 0)
            {
                if (DialogPurpose == GroupDialogType.PlayerGroupAssignment)
                {
                    ProgressDialogUI.ShowProgressDialog(Language.Get("playerGroups_progressUpdatingGroups"), true);

                    groupsUpdated = 0;
                    groupsWithErrors = 0;
                
                    // Add or remove players into groups
                    foreach (PlayerGroupUIEntry entry in entries)
                    {
                        // A toggle that is on adds the players who are missing from the group; a
                        // toggle that is off removes every selected player from it.
                        if (entry.toggle.isOn)
                        {
                            // Go through all of the selected players and add them to the group if not already added
                            foreach (long playerID in SelectedPlayers)
                            {
                                if (entry.Group.ContainsPlayerID(playerID) == false)
                                {
                                    entry.Group.AddPlayer(UserHandler.Instance.CurrentUser.GetPlayer(playerID));
                                }
                            }
                        }
                        else
                        {
                            // Go through all old players and remove them from the group
                            foreach (long playerID in SelectedPlayers)
                            {
                                entry.Group.RemovePlayer(playerID);
                            }
                        }

                        // Save local changes
                        entry.Group.SaveToFile();

                        // Add callback after a slight delay, so saving to server works better
                        GameServer.Instance.QueueNetworkCall(
                            () => { GameServer.Instance.UpdatePlayerGroup(entry.Group, UpdateGroupsCallback); }, 10);
                    }
                }
                else
                {
                    // Both flags are cleared so that reopening the dialog shows the saved
                    // selection instead of selecting the current group again.
                    ShouldSelectCurrentGroup = false;
                    NewPlayerAssignGroupsButton.ShouldSelectCurrentGroup = false;
                    
                    // Add selections to the given list
                    SelectedGroups.Clear();
                    foreach (var entry in entries)
                    {
                        // The default group is left out of SelectedGroups because it is always
                        // selected in this mode.
                        if (entry.Group.isDefault)
                        {
                            continue;
                        }
                        
                        if (entry.toggle.isOn)
                        {
                            print(" - selected group " + entry.groupName.text + ", " + entry.Group.groupID);
                            SelectedGroups.Add(entry.Group.groupID);
                        }
                    }
                    
                    BackToPreviousMenu();
                }
            }
            else
            {
                BackToPreviousMenu();
            }
        }

        /// <summary>
        /// Walks backward so RemoveAt doesn't shift entries that are still to be checked. Rows that
        /// were never touched are dropped, and so are rows still showing the mixed mark, since a
        /// mixed row can't say whether to add or remove.
        /// </summary>
        private void FilterUnchangedEntries()
        {
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                var entry = entries[i];
                if (!entry.SelectionChanged || entry.toggle.ShowMixedValue)
                {
                    if (Game.IsDebugBuild) 
                        Debug.Log(" - no changes for group " + entry.Group.groupName);
                    entries.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// Runs once per server reply. The count is compared with entries.Count, which after
        /// filtering equals the number of queued updates, so the last reply finishes the run. For
        /// example, 3 changed groups finish on the third reply, whether it succeeded or not.
        /// </summary>
        private void UpdateGroupsCallback(ZalnenorStatusCode result, PlayerGroup group)
        {
            groupsUpdated++;
            
            if (result != ZalnenorStatusCode.OK)
            {
                Debug.LogError("Failed to update player group " + group.groupName + "," + group.groupID + " on the server: " + result);
                groupsWithErrors++;
            }
            else
            {
                Debug.Log(" - Updated group " + group.groupName + ", " + groupsUpdated + "/" + entries.Count);
            }

            // Block until all selected players have been updated
            if (groupsUpdated >= entries.Count)
            {
                ProgressDialogUI.CloseProgressDialog();
                BackToPreviousMenu();
                Debug.Log("All groups updated, errors: " + groupsWithErrors);
                
                // The current group is reloaded from storage so that the user's current group
                // reflects any membership changes before the manager is told about it.
                PlayerGroup loadedGroup = UserHandler.Instance.CurrentUser.LoadPlayerGroup(
                    UserHandler.Instance.CurrentUser.CurrentGroup.groupID);

                UserHandler.Instance.CurrentUser.CurrentGroup = loadedGroup;
                Manager.OnPlayerGroupChanged(loadedGroup.groupID);
                
                if (groupsWithErrors > 0)
                {
                    MenuManager.Instance.ShowErrorDialog(Language.Get("playerGroups_error"),
                        Language.Get("playerGroups_errorUpdatingGroups"));
                }
            }
        }

        private void Update()
        {
            // Checked every frame so the assign button follows the server connection state while
            // the dialog is open.
            assignGroupsButton.interactable = GameServer.ConnectionAvailable;
        }
    }
}
