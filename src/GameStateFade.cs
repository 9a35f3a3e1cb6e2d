/*
 * Runs a single fade on the scene's FadeController as a game state of its own, then pops itself.
 * Callers set targetOpacity, time and useRealTime before the state gains focus, and OnFocusStart
 * starts the fade with those values. OnFocusUpdate checks isFading each frame and pops the state
 * once it reads false. Awake needs an object tagged "Fade" that carries a FadeController.
 */
using UnityEngine;

[GameStateType(eGameStateType.Fade)]
[UnityEngine.AddComponentMenu("GameState/GameStateFade")]
public class GameStateFade : GameStateBase
{
    #region fields
    FadeController _fadeController;
    #endregion

    #region properties
    public float targetOpacity { get; set; }
    public float time { get; set; }
    public bool useRealTime { get; set; }
    public FadeController fadeController { get { return _fadeController; } }
    #endregion

    #region mono functions
    void Awake()
    {
        useRealTime = false;

        // get local reference
        GameObject go = GameObject.FindGameObjectWithTag("Fade");
        _fadeController = go.GetComponent<FadeController>();
    }
    #endregion

    #region public functions
    public override void OnFocusStart()
    {
        base.OnFocusStart();

        _fadeController.Fade(targetOpacity, time, useRealTime);
    }

    public override void OnFocusUpdate()
    {
        if (_fadeController.isFading == false)
        {
            GameStateManager.PopGameState();
        }
    }
    #endregion
}
