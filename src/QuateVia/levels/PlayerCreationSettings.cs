using QuateVia;

namespace Quatevia.levels
{
	/// <summary>
	/// Options for the player creation screen. Each LoadSettings call creates a new instance, so
	/// values never carry over from another edition.
	/// </summary>
	public class PlayerCreationSettings
	{
		/// <summary>
		/// Should create player screen include setting for player code when logging in
		/// </summary>
		public bool askPlayerCode;
		
		/// <summary>
		/// Is the settings of player code available. If false ask player code rule is set to default value (false)
		/// </summary>
		public bool enablePinSetting { get; internal set; }

		/// <summary>
		/// Determines what scene is loaded after the player creation has been finished / cancelled.
		/// By default this is SceneName.LootBoxScreen, which is used by default in QuateViaFramework.
		/// </summary>
		public SceneName playerCreationScene = SceneName.LootBoxScreen;
	}
}
