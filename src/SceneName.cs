/// <summary>
/// The module scenes of the game, by scene name.
/// </summary>
public enum SceneName
{
	PlayerSelector,
	PlayerManager,
	LootBoxScreen,
	CardProjectUserRegistrationScreen,
	GameMapScene
}
