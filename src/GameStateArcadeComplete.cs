/// <summary>
/// Shows the arcade-complete panel with the main player's score, kills and best streak while this
/// state has focus, and keeps TimeManager.Paused set for that span; Awake caches the panel's
/// controller, found by name under the UI root.
/// </summary>
[UnityEngine.AddComponentMenu("GameState/GameStateArcadeComplete")]
[GameStateTypeAttribute(eGameStateType.ArcadeComplete)]
public class GameStateArcadeComplete : GameStateBase
{
    #region fields
    private const string cPanelName = "PanelArcadeComplete";
    private ArcadeCompleteController controller;
    #endregion

    #region mono functions
    void Awake()
    {
        UIPanel panel = GetScenePanelByName(cPanelName);
        controller = panel.GetComponent<ArcadeCompleteController>();
    }
    #endregion

    #region public functions
    public override void OnFocusStart()
    {
        NGUITools.SetActive(controller.gameObject, true);
        controller.UpdateScore(GameRoot.PlayerMain.Score, GameRoot.PlayerMain.Kills, GameRoot.PlayerMain.BestStreak);
        TimeManager.Paused = true;

    }

    public override void OnFocusEnd()
    {
        // Paused is cleared before the panel is hidden, undoing OnFocusStart's steps in reverse
        // order.
        TimeManager.Paused = false;
        NGUITools.SetActive(controller.gameObject, false);
    }
    #endregion
}
