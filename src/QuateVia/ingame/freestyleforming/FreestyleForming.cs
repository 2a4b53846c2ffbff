using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Text;
using QuateVia.levels;
using TMPro;
using QuateVia.adaptation;
using QuateVia.ingame.sentenceforming;

namespace QuateVia.ingame.freestyleforming
{
	public class FreestyleForming : BaseTrialGame, ISentenceFormingModule
	{
		public enum ModuleParams
		{
			[Template(typeof(bool))] RightToLeft,
		}


		[Header("FreestyleForming")]
		public SentencePanel sentencePanel;
		[SerializeField] private Transform hintWordsPanel;
		[SerializeField] private HintWord hintWordPrefab;
		[SerializeField] private Color unknownColor = Color.gray;
		[SerializeField] private Color knownColor = Color.white;
		private Dictionary<string, HintWord> freestyleMatches;
		private int knownAnswers;
		private bool reuseTrial;

		private IFreestyleItemKnownCheck itemKnownChecker;


		protected override void Awake ()
		{
			base.Awake ();
			sentencePanel.rightToLeft = GetModuleParam<bool> (SentenceForming.ModuleParams.RightToLeft, false);
			sentencePanel.freestyle = true;
			freestyleMatches = new Dictionary<string, HintWord> ();
			itemKnownChecker = (IFreestyleItemKnownCheck)adaptation.levelSettings.adaptationSettings.GetAdaptationParam<object> (FreestyleFormingAdaptation.AdaptationParams.itemKnownChecker, null);
		}

		protected override BaseAdaptation CreateAdaptation ()
		{
			return new FreestyleFormingAdaptation ();
		}

		#if TRAILER_GRAPHICS || OFFLINE_TEST
		public override GameLevel GetLevelForTesting ()
		{
			GameLevel level = null;

			if (LaunchConfig.Instance.gameID == GameID.He_Sentence_Forming) {
				level = GameLevels.Instance.GetLevel ("Testing:FreestyleForming", true);
			}
			if (level == null) {
				level = new GameLevel ("FreestyleForming");
				level.contentRawData.Add ("h e v o n e n |"); 	// hevonen
				level.contentRawData.Add ("ha* jo si ko |"); 	// hajosiko
				level.contentRawData.Add ("j'ai dit non !* |"); // j'ai dit non !
				level.settings.trialSettings.soundFolder = "sound/stream2";
			}
			ApplyFeedbackTestSettings (level);
			return level;
		}
		#endif


		protected internal override List<TrialItem> GenerateTrial ()
		{
			if (reuseTrial) {
				Debug.Log ("<color=orange>Reusing earlier trial</color>");
				return activeTrial.Items;
			}
			((FreestyleTrialBehaviour)trialBehaviour).reallyFinished = false;
			trialBehaviour.trialAnimPlaying = true;
			reuseTrial = true;

			((SentenceItemFactory)trialItemFactory).SetItemsHoldersEnabled (false);

			List<TrialItem> items = new List<TrialItem> (activeTrial.Items);

			freestyleMatches.Clear ();
			knownAnswers = 0;


			StringBuilder sb = new StringBuilder ();
			// Generate key items first, so that they can be checked against
			List<TrialItem> hintItems = new List<TrialItem> ();
			List<TrialItem> answerItems = new List<TrialItem> ();
			for (int i = items.Count - 1; i >= 0; i--) {
				TrialItem item = items [i];
				if (item.itemType == ItemType.MODEL) {
					hintItems.Add (item);
				} else {
					answerItems.Add (item);
				}
			}
			for (int i = 0; i < answerItems.Count; i++) {
				TrialItem item = answerItems [i];
				trialItemFactory.CreateItem (item);
			}
			for (int i = 0; i < hintItems.Count; i++) {
				TrialItem hintItem = hintItems [i];
				HintWord hintWord = GetHintWord ();
				string plainText = hintItem.PlainText.Replace ("[", string.Empty).Replace ("]", string.Empty);
				if (itemKnownChecker.IsKnown (activeTrial.trialName, plainText)) {
					SetWordKnown (hintWord, plainText);
				}
				hintWord.transform.SetParent (hintWordsPanel, false);

				if (!hintWord.isKnown) {
					sb.Length = 0;
					bool insideBrackets = false;
					for (int j = 0; j < hintItem.PlainText.Length; j++) {
						char ch = hintItem.RichText [j];
						if (ch == '[') {
							insideBrackets = true;
						} else if (ch == ']') {
							insideBrackets = false;
						} else if (insideBrackets) {
							sb.Append (ch);
						} else {
							sb.Append ('*');
						}
					}
					hintWord.text.SetText (sb);
				}

				freestyleMatches.Add (plainText, hintWord);
			}

			sentencePanel.ShowThoughtBubbles (delegate () {
				PlayTrialInstruction ();
				((SentenceItemFactory)trialItemFactory).SetItemsHoldersEnabled (true);
				hintWordsPanel.gameObject.SetActive (true);

				trialBehaviour.trialAnimPlaying = false;
			});

			Debug.Log (string.Format ("<color=orange>Generated new trial - {0}/{1}</color>", knownAnswers, freestyleMatches.Count));
			return items;
		}

		private void SetWordKnown (HintWord hintWord, string cleanedText)
		{
			hintWord.isKnown = true;
			hintWord.image.color = knownColor;
			hintWord.text.text = cleanedText;
			knownAnswers++;
		}

		private HintWord GetHintWord ()
		{
			HintWord result = null;
			for (int i = 0; i < hintWordsPanel.childCount; i++) {
				Transform child = hintWordsPanel.GetChild (i);
				if (!child.gameObject.activeSelf) { // Deactive item will be recycled
					result = child.GetComponent<HintWord> ();
					// Reset item
					result.text.text = string.Empty;
					result.image.color = unknownColor;
					result.isKnown = false;
					result.gameObject.SetActive (true);
					break;
				}
			}
			// Create a new item on demand in the event the pool ran out
			if (result == null) {
				result = Instantiate<HintWord> (hintWordPrefab);
			}
			return result;
		}

		protected override void Update ()
		{
			base.Update ();
			forwardButton.SetActive (!trialBehaviour.trialAnimPlaying && sentencePanel.SentenceReady ());
		}

		public void ApplySentence ()
		{
			bool lastWordAdded;
			string answerText = sentencePanel.GetCurrentSentence (out lastWordAdded);
			string loggingText = sentencePanel.GetCurrentLoggingSentence ();

			answerText = answerText.Replace ("|", string.Empty);
			for (; loggingText.EndsWith ("|"); loggingText = loggingText.Remove (loggingText.Length - 1)) ;

			bool isCorrect = freestyleMatches.ContainsKey (answerText);

			if (isCorrect) {
				HintWord hintWord = freestyleMatches [answerText];
				if (hintWord.isKnown) {
					Prime31.GoKitLite.GoKitLite.instance.GraphicColorFrom (hintWord.image, 0.5f, new Color (0.5f, 1f, 0.5f), false);
				} else {
					trialBehaviour.SetTrialItemsClickable (false);
					SetWordKnown (hintWord, answerText);
					UpdateTrialResult (true);

					((SentenceItemBehaviour)itemBehaviour).SentenceFormed (loggingText, true);
					CorrectClicked (forwardButton, 1, true, Vector3.zero);
					trialBehaviour.trialAnimPlaying = true;
					StartCoroutine (sentencePanel.RemoveAll (new Color (0.5f, 1f, 0.5f), delegate {

						trialBehaviour.trialAnimPlaying = false;
						itemKnownChecker.SetKnown (activeTrial.trialName, answerText, true);
						Debug.Log (string.Format ("<color=orange>{0}/{1}!</color>", knownAnswers, freestyleMatches.Count));
						if (knownAnswers >= freestyleMatches.Count) {
							ReallyFinishTrial ();
						}
						trialBehaviour.EndTrial ();
					}));
				}
			} else {
				trialBehaviour.SetTrialItemsClickable (false);

				((SentenceItemBehaviour)itemBehaviour).SentenceFormed (loggingText, false);
				WrongClicked (forwardButton, true, Vector3.zero);
				trialBehaviour.trialAnimPlaying = true;
				StartCoroutine (sentencePanel.RemoveAll (new Color (1f, 0.5f, 0.5f), delegate {
					trialBehaviour.trialAnimPlaying = false;

					trialBehaviour.SetTrialItemsClickable (true);

					if (trialBehaviour.feedback.repeatSoundAfterWrong) {
						PlayTrialInstruction ();
					}
				}));
			}
		}

		private void ReallyFinishTrial ()
		{
			Debug.Log (string.Format ("<color=orange>REALLY moving to a new trial now, {0}/{1}!</color>", knownAnswers, freestyleMatches.Count));

			((FreestyleFormingAdaptation)adaptation).readyForNewTrial = true;
			((FreestyleTrialBehaviour)trialBehaviour).reallyFinished = true;
			trialBehaviour.trialAnimPlaying = true;
			sentencePanel.HideSpeechBubbles ();
			freestyleMatches.Clear ();
			reuseTrial = false;
			for (int i = 0; i < hintWordsPanel.childCount; i++) {
				hintWordsPanel.GetChild (i).gameObject.SetActive (false);
			}
			hintWordsPanel.gameObject.SetActive (false);
		}

		public void SetupWordHolders ()
		{
			sentencePanel.SetupWordHolders ();
		}

		protected override void RecordItemMistake ()
		{
		}
	}
}
