using UnityEngine;
using QuateVia.player.stats;

namespace QuateVia.game
{
    /// <summary>
    /// Settings for the shops, including what (kind of) items are in the shops.
    /// </summary>
    public class ShopSettings
    {
        /// <summary>
        /// Selects how shop items unlock. Dynamic is the default set in the constructor.
        /// </summary>
        public ProgressType progressType;

        public enum ProgressType
        {
            /// <summary>
            /// Shows a specific bear when given percentage of passed / available levels is completed.
            /// </summary>
            PassedLevelsPercentage,

            /// <summary>
            /// The item is shown / a cog appears by cog based setting.
            /// </summary>
            Dynamic,

            /// <summary>
            /// When a given precentage if the number of passed levels reaches the target. Unlike PassedLevelsPercentage
            /// that relates to passed,available ratio of levels
            /// </summary>
            PassedLevelCountPercentage
        }

        /// <summary>
        /// When the dynamic target of switching an item from memorystages to available reaches
        /// this % (0.5 by default), the item appears. With 100% the item always appears when the player
        /// reaches it on the gameplay map. 
        /// </summary>
        public float dynamicLimit { get; internal set; }

        /// <summary>
        /// How much shop prices are multiplied.
        /// </summary>
        public float shopPriceMultiplier { get; internal set; }

        /// <summary>
        /// When this setting is set items that are not yet available (unlocked) are visible
        /// in the shops.
        /// </summary>
        public bool showLockedItems;

        /// <summary>
        /// When progress trigger is PassedLevelsPercentage this is the target for a shop to 
        /// become passable with 1 bear.
        /// </summary>
        public float passedLevelsTarget;

        /// <summary>
        /// Defaults used when an edition changes nothing: dynamic progress, prices unscaled (x1),
        /// and items appearing at half of the dynamic target. passedLevelsTarget stays 0 and
        /// showLockedItems stays false.
        /// </summary>
        internal ShopSettings()
        {
            progressType = ProgressType.Dynamic;
            shopPriceMultiplier = 1f;
            // 0.5 means 50%. An edition that sets 1 makes an item appear only when the full
            // dynamic target is reached.
            dynamicLimit = 0.5f;
        }
    }
}
