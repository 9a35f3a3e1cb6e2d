/*
 * Marks the tutorial achievement as complete and pops the current game state. It then either
 * pushes the main menu or pushes a next-round state followed by a challenge state as one list.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GameUI/HowToPlayCompleteButton")]
public class HowToPlayCompleteButton: MonoBehaviour
{
	public eGameStateType						returnState;
	
	private void Update()
	{
		// Escape triggers the same completion, but only when the return target is the main menu.
		if(enabled && returnState == eGameStateType.MainMenu && Input.GetKeyDown(KeyCode.Escape))
			OnClick();
	}
	
	private void OnClick()
	{
		Achievements.MarkComplete("CompletedTutorial");
		
		GameStateManager.PopGameState();
		
		if(returnState == eGameStateType.MainMenu)
		{
			GameStateManager.PushGameState(eGameStateType.MainMenu);
		}
		else
		{
			List<GameStateBase> gameStates = new List<GameStateBase>();

			GameStateNextRound gameStateNextRound = GameStateManager.Instance.gameObject.AddComponent<GameStateNextRound>();
			gameStates.Add(gameStateNextRound);
			// Cleared so that the pushed next-round state does not show its info first.
			gameStateNextRound.showInfoFirst = false;

			GameStateChallenge gameStateChallenge = GameStateManager.Instance.gameObject.AddComponent<GameStateChallenge>();
			gameStates.Add(gameStateChallenge);
			
			GameStateManager.PushGameStateList(gameStates);
		}
	}
}
