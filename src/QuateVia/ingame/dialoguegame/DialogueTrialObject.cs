/*
 * Numbers an answer by its position among its siblings and lets keys 1 to 9, on the top row or the
 * numpad, choose it. Answered forwards a click event with this object as sender to the module's
 * item behaviour.
 */
using QuateVia.game;
using TMPro;
using UnityEngine;

namespace QuateVia.ingame.dialoguegame
{
    public class DialogueTrialObject : UITrialObject
    {
	    public RectTransform rectTrans;
		public TextMeshProUGUI answerText;
	    public TextMeshProUGUI answerNumberText;

	    private int answerNumber;

	    private readonly KeyCode[] numericKeys = {
		    KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9
	    };
	    private readonly KeyCode[] numpadKeys = {
		    KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4, KeyCode.Keypad5, KeyCode.Keypad6, KeyCode.Keypad7, KeyCode.Keypad8, KeyCode.Keypad9
	    };

	    private void Update()
	    {
		    if (rectTrans.hasChanged)
		    {
			    // Sibling index 0 shows as 1; the number is recomputed whenever the transform
			    // reports a change.
			    answerNumber = rectTrans.GetSiblingIndex() + 1;
			    answerNumberText.SetText("{0}", answerNumber);
		    }

		    if (selectable.IsInteractable())
		    {
			    // Only answer numbers 1 to 9 map to a key.
			    KeyCode numKey = numericKeys[answerNumber - 1];
			    KeyCode numpadKey = numpadKeys[answerNumber - 1];

			    if (GInput.GetKeyDown(numKey) || GInput.GetKeyDown(numpadKey))
			    {
				    Answered();
			    }
		    }
	    }

	    public void Answered()
	    {
		    BaseEvent ev = new BaseEvent();
		    ev.sender = gameObject;
		    GameModule.FindModule<BaseTrialGame>().itemBehaviour.ItemClicked(ev);
	    }
    }
}
