// Stand-in for TextMeshPro (namespace TMPro) as the game uses it. Written from the game's calls, not from TextMeshPro's code. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		string textValue = "";
		static readonly Regex arg0 = new Regex(@"\{0(?::(\d+))?\}");

		public string text { get { return textValue; } set { textValue = value ?? ""; } }
		public bool enableAutoSizing { get; set; }
		public float fontSize { get; set; } = 36f;

		/// <summary>Nothing is laid out: an auto-sized text keeps its font size.</summary>
		public void ForceMeshUpdate() { }

		/// <summary>One line of 36 units, plus 1.2 times that for each further line.</summary>
		public float preferredHeight => textValue.Length == 0 ? 0f : 36f * (1f + 1.2f * (textValue.Split('\n').Length - 1));

		public void SetText(string sourceText) { text = sourceText; }
		public void SetText(StringBuilder sourceText) { text = sourceText?.ToString(); }

		/// <summary>"{0}" becomes the number; "{0:N}" the number with N decimals.</summary>
		public void SetText(string sourceText, float arg0Value)
		{
			text = arg0.Replace(sourceText ?? "", m => m.Groups[1].Success
				? Math.Round((double)arg0Value, Math.Min(int.Parse(m.Groups[1].Value), 15), MidpointRounding.AwayFromZero).ToString("F" + m.Groups[1].Value, CultureInfo.InvariantCulture)
				: arg0Value.ToString(CultureInfo.InvariantCulture));
		}
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text
	{
		public int sortingOrder { get; set; }
	}

	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text { get; set; }
			public Sprite image { get; set; }
			public OptionData(string text) { this.text = text; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		List<OptionData> optionList = new List<OptionData>();
		TMP_Text caption;
		int val;
		DropdownEvent changed = new DropdownEvent();

		public List<OptionData> options { get { return optionList; } set { optionList = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return changed; } set { changed = value; } }
		public bool IsExpanded => false;
		public void Hide() { }
		public void ClearOptions() { optionList.Clear(); val = 0; RefreshShownValue(); }

		/// <summary>The caption text; unless set, the child text named "Label", else the first child text.</summary>
		public TMP_Text captionText
		{
			get
			{
				if (caption) return caption;
				foreach (TMP_Text t in GetComponentsInChildrenAll()) if (t.name == "Label") return caption = t;
				return caption = GetComponentInChildren<TMP_Text>();
			}
			set { caption = value; }
		}

		List<TMP_Text> GetComponentsInChildrenAll() { List<TMP_Text> l = new List<TMP_Text>(); GetComponentsInChildren(l); return l; }

		public int value
		{
			get { return val; }
			set
			{
				int v = Math.Max(0, Math.Min(value, optionList.Count - 1));
				if (v == val) return;
				val = v;
				RefreshShownValue();
				changed.Invoke(v);
			}
		}

		public void RefreshShownValue()
		{
			TMP_Text c = captionText;
			if (c) c.text = val >= 0 && val < optionList.Count ? optionList[val].text : "";
		}
	}

	public class TMP_InputField : Selectable
	{
		public enum ContentType { Standard = 0, Password = 7 }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		string textValue = "";
		SubmitEvent endEdit = new SubmitEvent();
		OnChangeEvent changed = new OnChangeEvent();

		public ContentType contentType { get; set; }
		public SubmitEvent onEndEdit { get { return endEdit; } set { endEdit = value; } }
		public OnChangeEvent onValueChanged { get { return changed; } set { changed = value; } }
		internal bool focused;

		public string text
		{
			get { return textValue; }
			set
			{
				value = value ?? "";
				if (value == textValue) return;
				textValue = value;
				changed.Invoke(value);
			}
		}

		public void ActivateInputField() { focused = true; }
		public void ActivateInputField(bool shouldActivate) { focused = shouldActivate; }
	}
}

namespace Candlelight
{
	public class PropertyBackingFieldAttribute : PropertyAttribute
	{
		public PropertyBackingFieldAttribute(string propertyName, Type propertyAttributeType, params object[] constructorArguments) { }
	}
}
