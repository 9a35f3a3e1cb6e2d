using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

[AddComponentMenu("GameUI/RestartButtonController")]
public class RestartButtonController : MonoBehaviour
{
	void OnClick()
	{
		// Only acts in challenge mode; elsewhere the button does nothing.
		if(GameStateManager.IsActive(eGameStateType.Challenge))
		{
			GameRoot.PlayerMain.Reset(true);
			GameRoot.EnemySpawnerMain.ShutDown();

			// Pops the challenge state first, then replaces the state under it with the main menu.
			GameStateManager.PopGameState();
			GameStateManager.PopAndPushGameState(eGameStateType.MainMenu);
		}
	}
}
