using UnityEngine;

/// <summary>
/// Insanity mode! Same as GameStatePlay but spawn more enemies.
/// </summary>
[GameStateType(eGameStateType.Insanity)]
[AddComponentMenu ("GameState/GameStateInsanity")]
public class GameStateInsanity : GameStatePlay
{
	/// <summary>
	/// Called when this state becomes the active state on the stack.
	/// </summary>
	public override void OnActiveStart()
	{
		base.OnActiveStart ();
		
		// Insanity starts on its own background level and encounter set, instead of the normal
		// start level.
		GameRoot.BackgroundManager.SwitchToWithFade(GameRoot.BackgroundManager.insaneStartLevel, 0);
		GameRoot.EnemySpawnerMain.SetEncounterLoops (EncounterSet.Insanity);
		GameRoot.EnemySpawnerMain.StartUp ();

		// Doubles the speed of every PennerTween; the main menu sets it back to 1 on focus.
		PennerTween.timeScale = 2;
	}

	/// <summary>
	/// Called when this state becomes the focused state.
	/// </summary>
	public override void OnFocusStart()
	{
		base.OnFocusStart ();

		NGUITools.SetActive(GameRoot.PausePanel.gameObject, true);
		GameRoot.PausePanel.ActivateButtons (false);
	}
}
