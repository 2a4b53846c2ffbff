// The player manager's prefabs: the player and group cards, the alert icon colours, the row
// prefabs of the expanded card, and the menus PlayerGroupAssignDialog, ShareDialog,
// NewPlayerGroupDialog, PlayerManagerExitMenu and PlayerInfoSubmenu, with the objects their
// scripts look up or bind and their buttons wired as Unity's inspector would. Written for this
// project.
using QuateVia.player.alerts;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static QuateVia.Host.Scenes;

namespace QuateVia.Host
{
	public static partial class Prefabs
	{
		static void RegisterPlayerManagerPrefabs()
		{
			EngineHost.RegisterResource("AlertIcons", () =>
			{
				AlertIconsCollection icons = new AlertIconsCollection();
				icons.mediumAlert.color = new Color(1f, 0.8f, 0f);
				icons.highAlert.color = new Color(0.9f, 0.1f, 0.1f);
				return icons;
			});
			EngineHost.RegisterPrefab("PlayerCard", PlayerCard);
			EngineHost.RegisterPrefab("GroupCard", GroupCard);
			EngineHost.RegisterPrefab("LetterLearningGraph", () => RowModel("LetterLearningGraph", null, "label"));
			EngineHost.RegisterPrefab("LetterMistakesAlert", () =>
			{
				GameObject row = RowModel("LetterMistakesAlert", null, "label", "tooltip");
				UI<Image>("levelIcon", row.transform);
				return row;
			});
			EngineHost.RegisterPrefab("PlayerGroupAssignDialog", GroupAssignDialog);
			EngineHost.RegisterPrefab("ShareDialog", ShareDialog);
			EngineHost.RegisterPrefab("NewPlayerGroupDialog", NewGroupDialog);
			EngineHost.RegisterPrefab("PlayerManagerExitMenu", PlayerManagerExitMenu);
			EngineHost.RegisterPrefab("PlayerInfoSubmenu", PlayerInfoSubmenu);
		}

		/// <summary>A card: Button, Image and CanvasGroup (faded out when archived) on the card
		/// object.</summary>
		static PlayerManagerElement Card(string name)
		{
			PlayerManagerElement card = UI<PlayerManagerElement>(name, null);
			card.gameObject.AddComponent<Button>();
			card.gameObject.AddComponent<CanvasGroup>();
			return CardLook(card);
		}

		/// <summary>The player card: its texts, the selection toggle, the progress bar with its
		/// text, the stats button, the alert and shared icons, and the dynamic field.</summary>
		static GameObject PlayerCard()
		{
			PlayerManagerElement card = Card("PlayerCard");
			ProgressBar(card);
			GameObject field = UI("dynamicFieldArea", card.transform);
			UI<TextMeshProUGUI>("dynamicFieldName", field.transform);
			UI<TextMeshProUGUI>("dynamicFieldValue", field.transform);
			Fill(card);
			return card.gameObject;
		}

		/// <summary>The group card: the name, ID and member count texts, the selection toggle,
		/// the shared icon and the (hidden) stats button.</summary>
		static GameObject GroupCard()
		{
			PlayerManagerElement card = Card("GroupCard");
			card.dynamicFieldValue = UI<TextMeshProUGUI>("memberCount", card.transform);
			Fill(card, "icon", "levelPlayTime", "lastPlayedTime", "contentLanguageText", "progressBar", "progressText", "dynamicFieldArea", "dynamicFieldName", "alertIcon");
			return card.gameObject;
		}

		/// <summary>The group assignment dialog: the list with its entry model as first child
		/// (name, info text, a toggle with a mixed mark), the assign, new group and back buttons,
		/// and the two info texts.</summary>
		static GameObject GroupAssignDialog()
		{
			PlayerGroupAssignDialog dialog = UI<PlayerGroupAssignDialog>("PlayerGroupAssignDialog", null);
			Transform contents = UI("groupsListContents", dialog.transform).transform;
			PlayerGroupUIEntry entry = Fill(UI<PlayerGroupUIEntry>("groupItemModel", contents));
			entry.gameObject.SetActive(false);
			Bind(dialog, "groupItemModel", entry.gameObject);
			Button("assignGroupsButton", dialog.transform, dialog.AssignPlayerGroups);
			Button("newGroupButton", dialog.transform, dialog.CreateNewGroup);
			UI<TextMeshProUGUI>("assignmentInfoText", dialog.transform).text = "Choose the groups of the selected players.";
			UI<TextMeshProUGUI>("newPlayerInfoText", dialog.transform).text = "Choose the groups of the new player.";
			Fill(dialog);
			Button("BackButton", dialog.transform, dialog.BackToPreviousMenu);
			return dialog.gameObject;
		}

		static GameObject ShareDialog()
		{
			SharePlayersDialog dialog = UI<SharePlayersDialog>("ShareDialog", null);
			Fill(dialog);
			dialog.shareButton.onClick.AddListener(dialog.Share);
			Button("BackButton", dialog.transform, dialog.BackToPreviousMenu);
			return dialog.gameObject;
		}

		static GameObject NewGroupDialog()
		{
			CreatePlayerGroup dialog = UI<CreatePlayerGroup>("NewPlayerGroupDialog", null);
			Fill(dialog);
			dialog.createButton.onClick.AddListener(dialog.CreateGroup);
			Button("BackButton", dialog.transform, dialog.BackToPreviousMenu);
			return dialog.gameObject;
		}

		/// <summary>The exit menu: the password toggle in its row (hidden for a local user), the
		/// feedback, exit and back buttons.</summary>
		static GameObject PlayerManagerExitMenu()
		{
			PlayerManagerExitMenu menu = UI<PlayerManagerExitMenu>("PlayerManagerExitMenu", null);
			UI<Toggle>("askForPasswordToggle", UI("PasswordSetting", menu.transform).transform);
			Fill(menu);
			Button("FeedbackButton", menu.transform);
			Button("ExitButton", menu.transform, menu.ExitToPlayerSelector);
			Button("BackButton", menu.transform, menu.BackToPreviousMenu);
			return menu.gameObject;
		}

		static GameObject PlayerInfoSubmenu()
		{
			PlayerInfoSubmenu menu = UI<PlayerInfoSubmenu>("PlayerInfoSubmenu", null);
			Button("playerCardButton", menu.transform, menu.OpenPlayerCard);
			Button("knownLettersButton", menu.transform);
			Fill(menu);
			Button("BackButton", menu.transform, menu.BackToPreviousMenu);
			return menu.gameObject;
		}
	}
}
