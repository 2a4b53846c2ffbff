/*
 * Colors a clicked answer's background with the serialized correct or wrong color before the base
 * click handling runs; the clicked object must carry a UITrialObject.
 */
using QuateVia.game;
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.ingame.dialoguegame
{
	public class DialogueItemBehaviour : BaseItemBehaviour
	{
		[SerializeField]
		[Header("DialogueItemBehaviour")]
		private Color correctColor = Color.green;

		[SerializeField]
		private Color wrongColor = Color.red;

		protected internal override void CorrectItemClicked(GameObject gameItem)
		{
			gameItem.GetComponent<UITrialObject>().itemBackground.color = correctColor;
			base.CorrectItemClicked(gameItem);
		}

		protected internal override void WrongItemClicked(GameObject gameItem)
		{
			gameItem.GetComponent<UITrialObject>().itemBackground.color = wrongColor;
			base.WrongItemClicked(gameItem);
		}
	}
}
