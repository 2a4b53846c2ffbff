// The host's scenes of the trial games JoinDemo, MinimalPairDemo, DialogueGame and FreestyleForming. Each holds its
// module with the trial behaviour, item behaviour, sound engine and item factory (with the item
// prefab) the module binds, and the module's own objects. Art is blank; sounds missing from
// Resources are the sound engine's short silences. Written for this project.
using QuateVia.ingame;
using QuateVia.ingame.demo;
using QuateVia.ingame.dialoguegame;
using QuateVia.ingame.freestyleforming;
using QuateVia.ingame.sentenceforming;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.Host
{
	public static partial class Scenes
	{
		/// <summary>JoinDemo: the parts and the model are world objects (a sprite with a TextMeshPro
		/// text); the replay and next buttons under "buttons"; the appear effect is a blank prefab.</summary>
		static void JoinDemoScene()
		{
			JoinDemo demo = new GameObject("JoinDemo").AddComponent<JoinDemo>();
			Child(demo.transform, "trialBehaviour", typeof(JoinDemoTrialBehaviour));
			demo.trialItemFactory = Factory("items", demo.transform, WorldItem("Part", true));
			GameObject effect = new GameObject("AppearEffect");
			EngineHost.RegisterPrefab("AppearEffect", effect);
			demo.appearEffect = effect;
			demo.buttons = UI("buttons", demo.transform);
			Button("ReplayButton", demo.buttons.transform, demo.ReplayTrial);
			Button("NextButton", demo.buttons.transform, demo.NextTrial);
			demo.buttons.SetActive(false);
			TrialGame(demo);
		}

		/// <summary>MinimalPairDemo: the two words are world texts; the forward button ends the trial.</summary>
		static void MinimalPairDemoScene()
		{
			MinimalPairDemo demo = new GameObject("MinimalPairDemo").AddComponent<MinimalPairDemo>();
			demo.trialItemFactory = Factory("items", demo.transform, WorldItem("Word", false));
			demo.forwardButton = Button("forwardButton", demo.transform, demo.ForwardClick).gameObject;
			TrialGame(demo);
		}

		/// <summary>DialogueGame: the dialogue with its text, and the answers, each a button with a
		/// background, its number and its text.</summary>
		static void DialogueGameScene()
		{
			DialogueGame game = new GameObject("DialogueGame").AddComponent<DialogueGame>();
			game.dialogue = UI("dialogue", game.transform);
			game.dialogueText = UI<TextMeshProUGUI>("dialogueText", game.dialogue.transform);
			game.dialogue.SetActive(false);
			Child(game.transform, "itemBehaviour", typeof(DialogueItemBehaviour));
			DialogueTrialObject answer = UI<DialogueTrialObject>("Answer", null);
			answer.rectTrans = (RectTransform)answer.transform;
			Button button = answer.gameObject.AddComponent<Button>();
			button.onClick.AddListener(answer.Answered);
			answer.selectable = button;
			answer.itemBackground = answer.gameObject.AddComponent<Image>();
			answer.answerNumberText = UI<TextMeshProUGUI>("answerNumberText", answer.transform);
			answer.text = answer.answerText = UI<TextMeshProUGUI>("answerText", answer.transform);
			EngineHost.RegisterPrefab("DialogueAnswer", answer.gameObject);
			game.trialItemFactory = Factory("answers", game.transform, answer);
			TrialGame(game);
		}

		/// <summary>FreestyleForming: the hint words (pooled) under hintWordsPanel, the sentence panel
		/// with its bubbles and word holders, the pieces (buttons) under "pieces", placed with a click,
		/// and the forward button that submits the sentence.</summary>
		static void FreestyleFormingScene()
		{
			FreestyleForming game = new GameObject("FreestyleForming").AddComponent<FreestyleForming>();
			SentencePanel panel = game.sentencePanel = UI<SentencePanel>("sentencePanel", game.transform);
			FreestyleTrialBehaviour behaviour = EngineHost.CreateObject("trialBehaviour", game.transform).AddComponent<FreestyleTrialBehaviour>();
			Bind(behaviour, "sentencePanel", panel);
			game.trialBehaviour = behaviour;
			Child(game.transform, "itemBehaviour", typeof(SentenceItemBehaviour));
			SentenceTrialObject piece = UI<SentenceTrialObject>("Piece", null);
			Button button = piece.gameObject.AddComponent<Button>();
			button.onClick.AddListener(piece.Clicked);
			piece.selectable = button;
			piece.itemBackground = piece.gameObject.AddComponent<Image>();
			piece.text = UI<TextMeshProUGUI>("text", piece.transform);
			EngineHost.RegisterPrefab("SentencePiece", piece.gameObject);
			SentenceItemFactory factory = UI<SentenceItemFactory>("pieces", game.transform);
			factory.itemPrefab = piece;
			factory.sentencePanel = panel;
			game.trialItemFactory = panel.itemFactory = factory;
			panel.wordHolderPrefab = UI("WordHolder", null);
			EngineHost.RegisterPrefab("WordHolder", panel.wordHolderPrefab);
			Fill(panel).thoughtBubbles.SetActive(false);
			HintWord hint = UI<HintWord>("HintWord", null);
			hint.image = hint.gameObject.AddComponent<Image>();
			hint.image.color = Color.gray;
			hint.text = UI<TextMeshProUGUI>("text", hint.transform);
			EngineHost.RegisterPrefab("HintWord", hint.gameObject);
			Bind(game, "hintWordPrefab", hint);
			UI("hintWordsPanel", game.transform).SetActive(false);
			game.forwardButton = Button("forwardButton", game.transform, game.ApplySentence).gameObject;
			TrialGame(game);
		}

		/// <summary>The module's other bound objects (sound engine, behaviours, instructions text);
		/// the forward button starts hidden; Canvas/PauseButton opens the in-game pause menu.</summary>
		static void TrialGame(BaseTrialGame module)
		{
			Fill(module);
			module.forwardButton.SetActive(false);
			OpenMenuButton("PauseButton", UI<Canvas>("Canvas", null).transform, "PauseMenu");
		}

		static TrialItemFactory Factory(string name, Transform parent, BaseTrialObject prefab)
		{
			TrialItemFactory factory = (prefab is UITrialObject ? UI(name, parent) : EngineHost.CreateObject(name, parent)).AddComponent<TrialItemFactory>();
			factory.itemPrefab = prefab;
			return factory;
		}

		/// <summary>An item prefab in the world: the trial object with its TextMeshPro text, and a
		/// sprite when the module looks one up.</summary>
		static BaseTrialObject WorldItem(string name, bool sprite)
		{
			GameObject item = new GameObject(name);
			if (sprite) item.AddComponent<SpriteRenderer>();
			BaseTrialObject trialObject = item.AddComponent<BaseTrialObject>();
			trialObject.text = EngineHost.CreateObject("text", item.transform).AddComponent<TextMeshPro>();
			EngineHost.RegisterPrefab(name, item);
			return trialObject;
		}
	}
}
