/*
 * Button handlers for the game-over screen that forward to the focused GameStateGameOver; when
 * another state has focus the click does nothing. The tutorial button leaves to HowToPlay and the
 * menu button to MainMenu.
 */
using UnityEngine;

[AddComponentMenu("GameUI/GameOverController")]
public class GameOverController : MonoBehaviour
{
	public void PlayAgain()
	{
		GameStateGameOver gameState = GameStateManager.GetFocusedGameState() as GameStateGameOver;
		if(gameState != null)
		{
			gameState.PlayAgain();
		}
	}

	public void BackToMainMenu()
	{
		GameStateGameOver gameState = GameStateManager.GetFocusedGameState() as GameStateGameOver;
		if(gameState != null)
		{
			gameState.BackToMainMenu(eGameStateType.MainMenu);
		}
	}

	public void PlayTutorial()
	{
		GameStateGameOver gameState = GameStateManager.GetFocusedGameState() as GameStateGameOver;
		if(gameState != null)
		{
			gameState.BackToMainMenu(eGameStateType.HowToPlay);
		}
	}
}
