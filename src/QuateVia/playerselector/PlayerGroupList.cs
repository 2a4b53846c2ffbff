using System;
using QuateVia.player;
using QuateVia.user;
using TMPro;
using UnityEngine;
using UnityEngine.Events;


namespace QuateVia.playerselector
{
    [Serializable]
    public class PlayerGroupChangedEvent : UnityEvent<long>
    {

    }

    [Serializable]
    public class PlayerGroupsAvailableEvent : UnityEvent<bool>
    {

    }

    /// <summary>
    /// Entry 0 of the dropdown is always the default group. groupIDs maps each dropdown index to a
    /// group ID, with -1 at index 0.
    /// </summary>
    public class PlayerGroupList : MonoBehaviour
    {
        public TMP_Dropdown groupsDropdown;

        [SerializeField, Space]
        private PlayerGroupChangedEvent onPlayerGroupChanged;

        [SerializeField]
        private PlayerGroupsAvailableEvent onPlayerGroupsAvailable;

        private long[] groupIDs;

        /// <summary>
        /// Re-populate list when the panel is shown
        /// </summary>
        private void OnEnable()
        {
            // PopulateList can deactivate this object again during OnEnable when there are too few
            // group rights.
            PopulateList();
        }

        /// <summary>
        /// Refreshes the list of available player groups. Intended to be used from outside.
        /// </summary>
        public static void PopulateListStatic()
        {
            // FindObjectOfType skips inactive objects, so a hidden list is not refreshed here. It
            // rebuilds itself in OnEnable when it is shown again.
            PlayerGroupList list = FindObjectOfType<PlayerGroupList>();
            if (list != null)
            {
                list.PopulateList();
            }
        }


        /// <summary>
        /// Populates the list
        /// </summary>
        public void PopulateList()
        {

            // With two or fewer group rights the panel hides itself. The event at the end then
            // reports false, because it passes activeSelf.
            if (UserHandler.Instance.CurrentUser.playerGroupRights.Count <= 2)
            {
                Debug.Log("User doesn't have multiple groups, hiding group selection. Current group: " + UserHandler.Instance.CurrentUser.CurrentGroup.groupName);
                // Disable the panel, only default group available
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);

                // Clear old entries
                groupsDropdown.options.Clear();

                // Add the default group name.
                string defaultTranslation = Language.Get("playerGroups_defaultGroupName");
                groupsDropdown.options.Add(new TMP_Dropdown.OptionData(defaultTranslation));

                // Changing this to default, will be overridden below if current groups is found
                int currentGroupIndex = 0;

                var groups = UserHandler.Instance.CurrentUser.GetAllPlayerGroups();
                // Sort by name
                groups.Sort((PlayerGroup a, PlayerGroup b) => { return a.groupName.CompareTo(b.groupName); });


                // Set size to groupCount
                groupIDs = new long[groups.Count];

                groupIDs[0] = PlayerGroup.DEFAULT_GROUP_ID; // first one is the default group...
                int index = 1;
                foreach (var group in groups)
                {
                    string groupName = group.groupName;

                    // Skipped groups do not advance index. This keeps groupIDs aligned with the
                    // dropdown options.
                    if (group.isDefault)
                    {
                        // Default already added
                        continue;
                    }

                    if (group.isArchived)
                    {
                        // Dont show archived groups
                        continue;
                    }

                    // A current group that is the default or is archived never matches here, so
                    // the selection stays at index 0.
                    if (group.groupID == UserHandler.Instance.CurrentUser.CurrentGroup.groupID)
                    {
                        Debug.Log("Current group: " + groupName);

                        currentGroupIndex = index;
                    }

                    groupsDropdown.options.Add(new TMP_Dropdown.OptionData(groupName));
                    groupIDs[index] = group.groupID;

                    index++;
                }

                // The caption is written directly as well as value, so it matches the selection
                // after the options are rebuilt.
                groupsDropdown.captionText.text = groupsDropdown.options[currentGroupIndex].text;

                // Set to match the current group
                groupsDropdown.value = currentGroupIndex;
            }

            // check if multiple groups available
            if (onPlayerGroupsAvailable != null)
            {
                // return false if  only one group is available
                onPlayerGroupsAvailable.Invoke(gameObject.activeSelf);
            }
        }


        void Update()
        {
            // Checked every frame: the dropdown is locked while the auth, game or log server is
            // processing.
            groupsDropdown.interactable = !connection.AuthServer.InstanceProcessing && !connection.GameServer.InstanceProcessing && !connection.LogServer.InstanceProcessing;
        }

        /// <summary>
        /// Changes the stored current group for the user
        /// </summary>
        /// <param name="newVal">New value</param>
        public void GroupChanged(int newVal)
        {
            // newVal is a dropdown index, and groupIDs turns it back into a group ID. Picking the
            // group that is already current does nothing.
            long groupID = groupIDs[newVal];
            // load group to be used

            if (groupID != UserHandler.Instance.CurrentUser.CurrentGroup.groupID)
            {
                ReloadPlayerGroup(groupID);
            }

        }

        /// <summary>
        /// Order: the group is set on the user, saved to file, then listeners are invoked, so
        /// handlers see the saved state.
        /// </summary>
        private void ReloadPlayerGroup(long groupID)
        {
            Debug.Log("Loading group " + groupID);
            PlayerGroup group = UserHandler.Instance.CurrentUser.LoadPlayerGroup(groupID);

            if (group == null)
            {
                // A null load is treated as missing rights. The current group is left unchanged
                // and nothing is saved.
                throw new ArgumentException("User does not have rights to group " + groupID);
            }

            UserHandler.Instance.CurrentUser.CurrentGroup = group;

            // Save to user file
            UserHandler.Instance.SaveToFile();

            Debug.Log("Current group: " + UserHandler.Instance.CurrentUser.CurrentGroup.groupName);

            // Call event handler.
            if (onPlayerGroupChanged != null)
            {
                onPlayerGroupChanged.Invoke(groupID);
            }
        }
    }
}
