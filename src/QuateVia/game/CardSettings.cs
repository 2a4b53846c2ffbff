/*
 * Holds which card categories and features are available and which card IDs are excluded. Only
 * same-assembly code changes it, and it starts with everything available and no blacklist.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuateVia.game
{
    public class CardSettings
    {
        //Card game related settings
        public CardCategory availableCardCategories { get; internal set; }
        public CardFeature availableCardFeatures { get; internal set; }
        public List<int> BlacklistedCardIDs { get; private set; }
        internal CardSettings()
        {
            // Casting -1 sets every bit, so every category and feature flag counts as available
            // until a caller clears some.
            availableCardCategories = (CardCategory)(-1);
            availableCardFeatures = (CardFeature)(-1);
        }

        protected internal void BlacklistCardIDs(params int[] cardIDs)
        {
            // The list stays null until the first call. After that, each call appends, and
            // AddRange keeps duplicates.
            if (BlacklistedCardIDs == null)
            {
                BlacklistedCardIDs = new List<int>();
            }
            BlacklistedCardIDs.AddRange(cardIDs);
        }
    }
}
