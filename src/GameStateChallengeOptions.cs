/// <summary>
/// Keeps the challenge options panel visible only while this state has focus. Awake caches the
/// panel, found by name under the UI root. Activation and focus end hide it, and focus start shows
/// it.
/// </summary>
[GameStateType(eGameStateType.ChallengeOptions)]
[UnityEngine.AddComponentMenu("GameState/GameStateChallengeOptions")]
public class GameStateChallengeOptions : GameStateBase
{
    #region member variables
    private const string cPanelName = "PanelChallengeOptions";

    // Reference to the panel we encapsulate
    private UIPanel panel;
    #endregion

    #region public functions

    #region mono functions
    void Awake()
    {
        panel = GetScenePanelByName(cPanelName);
    }
    #endregion

    public override void OnActiveStart()
    {
       NGUITools.SetActive(panel.gameObject, false);
    }

    public override void OnFocusStart()
    {
        NGUITools.SetActive(panel.gameObject, true);
    }

    public override void OnFocusEnd()
    {
        NGUITools.SetActive(panel.gameObject, false);
    }

    #endregion
}
