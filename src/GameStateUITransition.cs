using UnityEngine;

/// <summary>
/// Reusable gamestate class to watch a single pennertween until it finishes.
/// </summary>
[GameStateType(eGameStateType.UITransition)]
public class GameStateUITransition : GameStateBase
{
	/// <summary>
	/// The tween to watch.
	/// </summary>
	public PennerTween tweenToWatch;
	
	public override void OnFocusUpdate()
	{
		base.OnFocusUpdate ();
		
		// The state pops only once the watched tween has been destroyed; finishing alone is not
		// enough. A null tween at focus pops at once.
		if(tweenToWatch == null)
		{
			GameStateManager.PopGameState ();
		}
	}
}
