using System;
using System.Collections.Generic;
using QuateVia.game;
using QuateVia.ingame.freestyleforming;
using QuateVia.levels;

namespace QuateVia.adaptation
{
	/// <summary>
	/// Adaptation of freestyle forming: a trial is reused until all its hint words are found.
	/// </summary>
	public class FreestyleFormingAdaptation : BaseAdaptation
	{
		public enum AdaptationParams
		{
			/// <summary>
			/// The IFreestyleItemKnownCheck that stores the words found.
			/// </summary>
			itemKnownChecker,
		}

		/// <summary>
		/// Set once every hint word of the trial is found; a new trial is then chosen. It is set at
		/// the start too, before any trial is chosen.
		/// </summary>
		public bool readyForNewTrial = true;

		private IFreestyleItemKnownCheck itemKnownChecker;

		/// <summary>
		/// The content entries up to a "group:" entry (or the end) make one trial, named by its
		/// entries joined. Each entry is space-separated pieces with end pieces "|" among them; the
		/// pieces before each "|" make a hint word (a MODEL item, the pieces joined without spaces)
		/// in which the letters of a piece marked with "*" are shown: they are written between "["
		/// and "]", and the "*" is not part of the piece. So "ha* jo si ko |" gives the pieces ha,
		/// jo, si, ko and | and the hint word "[ha]josiko", answered by "hajosiko". The item-known
		/// checker is the player's progress unless the level sets one.
		/// </summary>
		public override void ReadLevel(GameLevel level)
		{
			levelSettings = level.settings;
			Dictionary<Enum, object> parameters = levelSettings.adaptationSettings.adaptationParams;
			if (!parameters.ContainsKey(AdaptationParams.itemKnownChecker))
			{
				parameters[AdaptationParams.itemKnownChecker] = new FreeStyleItemKnownChecker();
			}
			itemKnownChecker = (IFreestyleItemKnownCheck)parameters[AdaptationParams.itemKnownChecker];
			string folder = level.settings.trialSettings.soundFolder ?? GameSettings.defaultSoundFolder;
			Trial trial = null;
			foreach (string entry in level.contentRawData)
			{
				if (entry.Trim() == "group:")
				{
					trial = null;
					continue;
				}
				if (trial == null)
				{
					trial = AddTrial(entry.Trim());
				}
				else
				{
					trial.trialName += " " + entry.Trim();
				}
				string[] pieces = entry.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				string word = "";
				for (int i = 0; i < pieces.Length; i++)
				{
					string piece = pieces[i].TrimEnd('*');
					trial.Items.Add(NewItem(piece, piece, i, folder));
					if (piece == "|")
					{
						TrialItem hint = NewItem(word, word, i, folder);
						hint.itemType = ItemType.MODEL;
						trial.Items.Add(hint);
						word = "";
					}
					else
					{
						word += piece.Length < pieces[i].Length ? "[" + piece + "]" : piece;
					}
				}
			}
		}

		/// <summary>
		/// The same trial until all its hint words are found (a wrong answer does not end a
		/// freestyle trial, so repeat is not needed); then the next one in content order that has a
		/// hint word the player has not found, or null after the last.
		/// </summary>
		public override Trial GetNextTrial(bool repeat)
		{
			Trial trial = base.GetNextTrial(!readyForNewTrial);
			while (readyForNewTrial && trial != null && trial.Items.TrueForAll(item => item.itemType != ItemType.MODEL
				|| itemKnownChecker.IsKnown(trial.trialName, item.PlainText.Replace("[", string.Empty).Replace("]", string.Empty))))
			{
				trial = base.GetNextTrial(false);
			}
			readyForNewTrial = false;
			return trial;
		}
	}
}
