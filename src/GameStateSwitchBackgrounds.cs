using UnityEngine;

/// <summary>
/// When we switch the colors of the walls, we need to save the state of the player using this state
/// </summary>
[GameStateType(eGameStateType.SwitchBackgrounds)]
public class GameStateSwitchBackgrounds : GameStateBase
{
	#region implementation

	/// <summary>
	/// Called when this state becomes the focused state.
	/// </summary>
	public override void OnFocusStart()
	{
		// Passes the round after the furthest one reached; the state pops itself once the switch
		// ends.
		GameRoot.BackgroundManager.OnRoundCompleted (GameRoot.PlayerMain.FurthestRound + 1);
	}

	/// <summary>
	/// Called during the Update() phase while this state is the focused state.
	/// </summary>
	public override void OnFocusUpdate()
	{
		if(!GameRoot.BackgroundManager.isSwitching)
		{
			GameStateManager.PopGameState ();
		}
	}
	
#endregion
}
