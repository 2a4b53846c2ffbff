/*
 * Shows a reading text in a dialogue panel together with answer choices. GenerateTrial puts the
 * MODEL item's rich text into dialogueText, creates objects for the other items and shows the
 * panel. After an answer, HideTrialItemsAfterDelay waits one second longer than delay, removes the
 * items and hides the panel.
 */
using System.Collections;
using QuateVia.adaptation;
using QuateVia.game;
using TMPro;
using UnityEngine;

namespace QuateVia.ingame.dialoguegame
{
	public class DialogueGame : BaseTrialGame
	{
		[Header("DialogueGame")]
		public GameObject dialogue;

		public TMP_Text dialogueText;

		public override QuateVia.levels.GameLevel GetLevelForTesting()
		{
			QuateVia.levels.GameLevel gameLevel = new QuateVia.levels.GameLevel("DialogueGame");

			gameLevel.settings.instructionSettings.instructionsText = "Lue teksti ja valitse sopiva otsikko.";

			// Each group: marker is followed by one itemType MODEL text and three answers, one of
			// which has target set to true.
			gameLevel.contentRawData.Add(@"group:");

			gameLevel.contentRawData.Add(
				"\"Kinkaju elää erilaisissa metsissä, kuten kuivissa trooppisissa metsissä, hakatuissa metsissä, Amazonasin sademetsissä, Atlantin rannikkometsissä, trooppisissa ikivihreissä metsissä ja Surinamen savannialueen metsissä. Elinympäristövaatimuksia ei ole täysin tutkittu.\n\nLaji syö useita kasvi- ja hedelmälajeja. Tärkein yksittäinen ravinnonlähde on viikuna, joka voi kattaa jopa puolet ruokavaliosta. Kinkajulla on pitkä kieli, minkä perusteella lajin arvellaan syövän myös pieniä hyönteisiä, kasvien mettä ja kukkia. Muurahaiset muodostavat kausittain tärkeän ravinnonlähteen.\" itemType=\"MODEL\""
			);

			gameLevel.contentRawData.Add(@"""Keski- ja Etelä-Amerikan metsät""");
			gameLevel.contentRawData.Add(@"""Kinjaku syö kasveja ja hedelmiä""");
			gameLevel.contentRawData.Add(@"""Kinjakun elinympäristö ja ravinto"" target=""true""");

			gameLevel.contentRawData.Add(@"group:");
			gameLevel.contentRawData.Add(@"""Mitäs tähän sanot?"" itemType=""MODEL""");
			gameLevel.contentRawData.Add(@"""Vastaan väärin""");
			gameLevel.contentRawData.Add(@"""Vastaan oikein"" target=""true""");

			ApplyFeedbackTestSettings(gameLevel);
			return gameLevel;
		}

		protected internal override System.Collections.Generic.List<TrialItem> GenerateTrial()
		{
			foreach (TrialItem item in activeTrial.Items)
			{
				if (item.itemType == ItemType.MODEL)
				{
					// The MODEL item gets no object of its own; with several, the last one's text
					// remains.
					dialogueText.text = item.RichText;
				}
				else
				{
					trialItemFactory.CreateItem(item);
				}
			}

			dialogue.SetActive(true);

			// The returned list still includes the MODEL item.
			return activeTrial.Items;
		}

		internal override IEnumerator HideTrialItemsAfterDelay(bool showCorrect = true, float delay = 0.66f)
		{
			// With the default delay of 0.66 this waits 1.66 seconds.
			yield return new WaitForSeconds(delay + 1);
			trialItemFactory.ResetTrialItems();
			dialogue.SetActive(false);
		}
	}
}
