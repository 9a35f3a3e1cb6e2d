/// <summary>
/// Every game state the GameStateManager can push. Each value but None has exactly one
/// GameStateBase class carrying a GameStateType attribute with it.
/// </summary>
public enum eGameStateType
{
	None,
	Title,
	MainMenu,
	Play,
	Challenge,
	Insanity,
	Easy,
	HowToPlay,
	Practice,
	NextRound,
	SwitchBackgrounds,
	GameOver,
	HighScore,
	ChallengeOptions,
	ArcadeComplete,
	Fade,
	UITransition
}
