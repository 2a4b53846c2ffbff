/*
 * Tracks, per player, which items are known in each trial: a progress setting maps trial name to a
 * set of item names. IsKnown reads it. SetKnown edits it and saves the whole dictionary back only
 * when it changed.
 */
using System;
using System.Collections.Generic;
using QuateVia.player;

namespace QuateVia.ingame.freestyleforming
{
	public class FreeStyleItemKnownChecker : IFreestyleItemKnownCheck
	{

		public FreeStyleItemKnownChecker ()
		{
		}

		public bool IsKnown (string trialName, string itemName)
		{
			Dictionary<string, HashSet<string>> output = null;
			output = PlayerHandler.CurrentPlayer.progress.GetSetting<Dictionary<string, HashSet<string>>> (ProgressID.FreestyleFormingProgress, output);
			// A missing or empty setting means no item is known in any trial.
			if (output == null || output.Count <= 0) {
				return false;
			}

			if (!output.ContainsKey (trialName)) {
				return false;
			}

			return output[trialName]. Contains (itemName);

		}

		public void SetKnown (string trialName, string itemName, bool known)
		{
			Dictionary<string, HashSet<string>> output = null;
			output = PlayerHandler.CurrentPlayer.progress.GetSetting<Dictionary<string, HashSet<string>>> (ProgressID.FreestyleFormingProgress, output);
			if (output == null) {
				output = new Dictionary<string, HashSet<string>> ();
			}
			HashSet<string> items;
			output.TryGetValue (trialName, out items);
			// A new empty set is only persisted once an item is added to it.
			if (items == null) {
				items = new HashSet<string> ();
				output [trialName] = items;
			}
			if (known) {
				// Saving only on change: marking an already known item known again writes nothing.
				if (!items.Contains (itemName)) {
					items.Add (itemName);
					PlayerHandler.CurrentPlayer.progress.SetSetting<Dictionary<string, HashSet<string>>> (ProgressID.FreestyleFormingProgress, output, DataChangeImportance.Normal);
				}
			} else if (items.Contains (itemName)) {
				items.Remove (itemName);
				PlayerHandler.CurrentPlayer.progress.SetSetting<Dictionary<string, HashSet<string>>> (ProgressID.FreestyleFormingProgress, output, DataChangeImportance.Normal);
			}
		}
	}
}
