/// <summary>
/// Where the name entry screen goes once the score is submitted.
/// </summary>
public enum SubmitScoreResult
{
	ListHighScores,
	PlayAgain,
	MainMenu
}
