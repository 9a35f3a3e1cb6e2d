/*
 * Runs play with the Easy encounter set. Activation switches the background to the normal start
 * level with a zero fade time, sets the spawner's encounter loops and starts it. Gaining focus
 * also shows the pause panel, passing false to ActivateButtons.
 */
using Warfare;
using UnityEngine;

[GameStateType(eGameStateType.Easy)]
[UnityEngine.AddComponentMenu("GameState/GameStateEasy")]
public class GameStateEasy : GameStatePlay
{
    #region public functions
    public override void OnActiveStart()
    {
        // Call base class fn.
        base.OnActiveStart();

        // Normal, normal, normal start level and ramp spawn
        GameRoot.BackgroundManager.SwitchToWithFade(GameRoot.BackgroundManager.normalStartLevel, 0.0f);
        GameRoot.EnemySpawnerMain.SetEncounterLoops(EncounterSet.Easy);
        GameRoot.EnemySpawnerMain.StartUp();
    }

    public override void OnFocusStart()
    {
        base.OnFocusStart();

        NGUITools.SetActive(GameRoot.PausePanel.gameObject, true);
		GameRoot.PausePanel.ActivateButtons(false);
	}

    #endregion
}
