using System.Collections;
using System.Collections.Generic;

[UnityEngine.AddComponentMenu("GameState/GameStateHighScore")]
[GameStateTypeAttribute(eGameStateType.HighScore)]
public class GameStateHighScore : GameStateBase
{
    // Panel Names
    private const string cHighScorePanelName = "PanelHighScore";
    private const string cMenuScoresPanelName = "PanelMenuScores";
    private const string cFacebookPanelName = "PanelFacebook";      // Facebook Panel

    // Controllers and Panels
    private HighScoreController highScoreController;
    private UIPanel highScorePanel;
    private UIPanel menuScoresPanel;
    private UIPanel facebookPanel;      // Facebook Panel

    FadeController fade;
    private bool exiting = false;

    public override void OnActiveStart()
    {
        // Call base class
        base.OnActiveStart();
            
        // Fade out to dark to make it easier to see high scores
        if (null == fade)
            fade = FindObjectOfType(typeof(FadeController)) as FadeController;
			
        // The darkening fade runs only when the screen is lighter than 0.8, so an existing darker
        // fade is left alone.
        if(fade.currentOpacity < 0.8f)
        	fade.Fade(0.8f, 0.2f);

        // Set up the menu scores for back button handling
        highScorePanel  = GetScenePanelByName(cHighScorePanelName );
        menuScoresPanel = GetScenePanelByName(cMenuScoresPanelName);
        facebookPanel = GetScenePanelByName(cFacebookPanelName);        // Facebook Panel

        NGUITools.SetActive(highScorePanel.gameObject, true);
        NGUITools.SetActive(menuScoresPanel.gameObject, true);
        NGUITools.SetActive(facebookPanel.gameObject, true);        // Facebook Panel

        // Assign the menu scores panel a callback
        UIButtonMessage buttonMessage = menuScoresPanel.GetComponentsInChildren<UIButtonMessage>(true)[0];
        buttonMessage.target = gameObject;
        buttonMessage.functionName = "OnClickBack";

        // Set up the high scores to animate in
        highScoreController = highScorePanel.GetComponent<HighScoreController>();
        highScoreController.Show();
    }

    public override void OnActiveEnd()
    {
        // Call base class fn.
        base.OnActiveEnd();

        // Hide the panel
        NGUITools.SetActive(highScoreController.gameObject, false);
    }
    
    public void Update()
    {
        // Special case for walking back with the escape key
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
        {
            // OnClickBack starts one exit only; later presses while it runs are ignored.
            OnClickBack();
        }
    }

    public void OnClickBack()
    {
        // May need to wait until the other panels are done with their tweens
        //	before calling the pop game state functionality
        if (!exiting)
        {
            StartCoroutine(WaitForTweenAndExit());
        }
    }

    private IEnumerator WaitForTweenAndExit()
    {
        exiting = true;

        // Gather all tweens
        var tweens = new List<PennerTween>();

        tweens.AddRange(highScorePanel.GetComponentsInChildren<PennerTween>());
        tweens.AddRange(menuScoresPanel.GetComponentsInChildren<PennerTween>());
        tweens.AddRange(facebookPanel.GetComponentsInChildren<PennerTween>());      // Facebook Panel

        // Activate all of the tweens in reverse
        foreach (PennerTween tween in tweens)
        {
            tween.ActivateReverse();
        }

        // Tell the high scores controller to "deactivate"
        highScoreController.Transition(HighScoreController.Direction.Down);


        // Wait for all tweens to reset
        bool anyActive;
        do
        {
            // Get initial transition value
            anyActive = highScoreController.isTransitioning;

            // If no tween
            if (!anyActive)
            {
                // Check if tweens are complete
                foreach (PennerTween tween in tweens)
                {
                    if (tween.isActive == true)
                    {
                        anyActive = true;
                        break;
                    }
                }
            }

            yield return null;
        } while (anyActive == true);

        // Pop this game state
        GameStateManager.PopAndPushGameState(eGameStateType.MainMenu);

        // Hide panels
        NGUITools.SetActive(highScorePanel.gameObject, false);
        NGUITools.SetActive(menuScoresPanel.gameObject, false);
        NGUITools.SetActive(facebookPanel.gameObject, false);       // Facebook Panel
    }
}
