using QuateVia.adaptation;

namespace QuateVia.game
{
    /// <summary>
    /// Contains all settings for text output.
    /// </summary>
    public class TextSettings
    {
        /// <summary>
        ///     How letters should be shown in the application main menu
        /// </summary>
        public ItemCase letterCase = ItemCase.LOWER_CASE;

        /// <summary>
        ///     Whether to show the Letter Case -setting for player's adaptive progress
        /// </summary>
        /// <remarks>
        ///     NOTE: In Card Game this setting is replaced with an custom screen
        /// </remarks>
        public bool showPlayerLetterCaseSetting { get; internal set; }

        /// <summary>
        /// Default font for the game text. Not used at the moment.
        /// </summary>
        public string defaultFont { get; internal set; }
    }
}
