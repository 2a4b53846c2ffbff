/*
 * Bundles how levels are selected: the selector type, the practice and assessment stream names, an
 * assessment repeat count, a loop flag and the chooser that picks levels. The constructor fills
 * every field and always leaves a non-null chooser.
 */
using QuateVia;
using QuateVia.game;
using QuateVia.levelchooser;

namespace Quatevia.levels
{
    public struct LevelSelectionSettings
    {
        public LevelSelectorType levelSelector;

        public string levelStreamName;
        public string assessmentStreamName;
        public int repeatAssessmentAfterLevels;
        public bool loopLevels;

        public LevelChooser levelChooser;

        public LevelSelectionSettings(LevelSelectorType levelSelectorType, string levelStream, string assessmentStream,
            int repeatAssessmentAfterLevels, bool loopLevels, LevelChooser levelChooser = null)
        {
            this.levelSelector = levelSelectorType;
            this.levelStreamName = levelStream;
            this.assessmentStreamName = assessmentStream;
            this.repeatAssessmentAfterLevels = repeatAssessmentAfterLevels;
            this.loopLevels = loopLevels;

            //Default level chooser if one was not specified
            this.levelChooser = levelChooser;
            // Substitutes a new DefaultLevelChooser when none is passed. A
            // default(LevelSelectionSettings) value skips this constructor, so its levelChooser is
            // still null.
            if (this.levelChooser == null)
            {
                this.levelChooser = new DefaultLevelChooser();
            }
        }
    }
}
