/*
 * Holds a level's instructions text, read from its "instructions" line.
 */
namespace QuateVia.levels
{
	public class InstructionSettings
	{
		public string instructionsText;
	}
}
