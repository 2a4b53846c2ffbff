using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QuateVia.game;
using QuateVia.levels;

namespace QuateVia.adaptation
{
	/// <summary>
	/// Chooses the trials of a level from the level's settings.
	/// </summary>
	public class BaseAdaptation
	{
		// A quoted item text, then name="value" attributes.
		private static readonly Regex QuotedItem = new Regex("^\\s*\"(.*?)\"((?:\\s+\\w+=\"[^\"]*\")*)\\s*$", RegexOptions.Singleline);
		private static readonly Regex ItemAttribute = new Regex("(\\w+)=\"([^\"]*)\"");
		private static readonly Regex ContrastMark = new Regex("\\{([^{}]*)\\}");

		public LevelSettings levelSettings;

		/// <summary>
		/// The level's trials in content order.
		/// </summary>
		public List<Trial> trials = new List<Trial>();

		private int trialIndex = -1;

		/// <summary>
		/// Takes the level's settings and turns its content into trials. A "group:" entry starts a
		/// trial whose items are the quoted entries after it, each with optional itemType="MODEL"
		/// and target="true" attributes. Any other entry is one trial of space-separated parts: when
		/// the parts mark contrasting letters with {…} each part is a word of its own, otherwise the
		/// parts build one word, which is added as the MODEL item. Every item's sound is its plain
		/// text in the level's sound folder.
		/// </summary>
		public virtual void ReadLevel(GameLevel level)
		{
			levelSettings = level.settings;
			string folder = level.settings.trialSettings.soundFolder ?? GameSettings.defaultSoundFolder;
			Trial group = null;
			foreach (string entry in level.contentRawData)
			{
				Match quoted = QuotedItem.Match(entry);
				if (entry.Trim() == "group:")
				{
					group = AddTrial(null);
				}
				else if (quoted.Success)
				{
					if (group == null)
					{
						group = AddTrial(null);
					}
					if (group.Items.Count == 0)
					{
						group.trialName = entry.Trim();
					}
					string text = quoted.Groups[1].Value;
					TrialItem item = NewItem(text, text, group.Items.Count, folder);
					foreach (Match attribute in ItemAttribute.Matches(quoted.Groups[2].Value))
					{
						if (attribute.Groups[1].Value == "itemType")
						{
							item.itemType = (ItemType)Enum.Parse(typeof(ItemType), attribute.Groups[2].Value);
						}
						else if (attribute.Groups[1].Value == "target")
						{
							item.target = bool.Parse(attribute.Groups[2].Value);
						}
					}
					group.Items.Add(item);
				}
				else
				{
					group = null;
					Trial trial = AddTrial(entry.Trim());
					string word = "";
					foreach (string part in entry.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						// A brace without its pair (as in "ba{kk}e}") is a content slip and is dropped.
						string plain = part.Replace("{", "").Replace("}", "");
						string rich = ContrastMark.Replace(part, "<b>$1</b>").Replace("{", "").Replace("}", "");
						trial.Items.Add(NewItem(rich, plain, trial.Items.Count, folder));
						word += plain;
					}
					if (entry.IndexOf('{') < 0)
					{
						TrialItem model = NewItem(word, word, trial.Items.Count, folder);
						model.itemType = ItemType.MODEL;
						trial.Items.Add(model);
					}
				}
			}
		}

		protected Trial AddTrial(string name)
		{
			Trial trial = new Trial();
			trial.trialName = name;
			trials.Add(trial);
			return trial;
		}

		protected static TrialItem NewItem(string richText, string plainText, int index, string soundFolder)
		{
			TrialItem item = new TrialItem();
			item.RichText = richText;
			item.PlainText = plainText;
			item.originalIndex = index;
			item.FirstItemSound = new ItemSound();
			item.FirstItemSound.variants.Add(soundFolder == null ? plainText : soundFolder + "/" + plainText);
			return item;
		}

		/// <summary>
		/// The trial to play next: the same one again when repeat is set, otherwise the next one in
		/// content order; null after the last.
		/// </summary>
		public virtual Trial GetNextTrial(bool repeat)
		{
			if (!repeat)
			{
				trialIndex++;
			}
			return trialIndex < trials.Count ? trials[trialIndex] : null;
		}
	}
}
