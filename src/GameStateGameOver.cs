/*
 * Drives the game-over screens. On focus it explodes the player and clears enemies and creatures.
 * ShowUI then picks either the easy-mode summary panel or the name-entry and Facebook panels, and
 * DisplayHighScores later brings up the high score list. Leaving goes through BackToMainMenu or
 * PlayAgain, which share the leaving flag and the FadeOutUI coroutine; game states change only
 * after the panels, background and player have finished their transitions. gameOverController is
 * assigned only in ShowUI, so ShowUI must run before FadeOutUI, OnActiveEnd or DisplayHighScores
 * use it.
 */
using System.Collections;
using System.Collections.Generic;
using Warfare;

[UnityEngine.AddComponentMenu("GameState/GameStateGameOver")]
[GameStateTypeAttribute(eGameStateType.GameOver)]
public class GameStateGameOver : GameStateBase
{
    #region fields
    private const string cGameOverPanelName          = "PanelGameOver";
    private const string cGameOverEasyPanelName      = "PanelGameOverEasy";
    private const string cNameEntryPanelName         = "PanelNameEntry";
    private const string cHighScorePanelName         = "PanelHighScore";
    private const string cFacebookPanelName          = "PanelFacebook";      // Facebook Panel
    
    private GameOverController   gameOverController;
    private NameEntryController  nameEntryController;
    private HighScoreController  highScoreController;
    FacebookController   facebookController;     // Facebook Controller
    /// <summary>
    /// Set by SetKiller and passed to the name entry panel in ShowUI, so SetKiller has to run
    /// before ShowUI for the colour to appear there.
    /// </summary>
    private UnityEngine.Color    killerColor;
    // Set once the game over is left, so a second request cannot pop and push the states again.
    private bool leaving = false;
    #endregion

    #region mono functions
    // On awake, get our local references
    void Awake()
    {
        UIPanel panel = null;

        // Each panel must exist under the UI root, because GetScenePanelByName returns null when
        // no name matches and the GetComponent call that follows needs a panel.
        panel = GetScenePanelByName(cNameEntryPanelName);
        nameEntryController = panel.GetComponent<NameEntryController>();

        panel = GetScenePanelByName(cHighScorePanelName);
        highScoreController = panel.GetComponent<HighScoreController>();

        // Local ref for Facebook, might make into function?
        panel = GetScenePanelByName(cFacebookPanelName);
        facebookController = panel.GetComponent<FacebookController>();
    }
    #endregion

    #region public functions
    // Close out this game state and enter the main game state
    public void BackToMainMenu(eGameStateType gameStateType = eGameStateType.MainMenu)
    {
        // Unity runs a started coroutine up to its first yield at once, so leaving is already set
        // when this call returns and a second request in the same frame is refused.
        if (!leaving)
        {
            StartCoroutine(BackToMainMenu_Coroutine(gameStateType));
        }
    }

    private IEnumerator BackToMainMenu_Coroutine(eGameStateType gameStateType)
    {
        leaving = true;
        // Waiting on the nested coroutine keeps the state stack untouched until the UI has faded
        // out and the player has been reset.
        yield return StartCoroutine(FadeOutUI());

        GameStateManager.PopAll();
        GameStateManager.PopAndPushGameState(gameStateType);

    }

    private IEnumerator FadeOutUI()
    {
        GameRoot.EnemySpawnerMain.ShutDown();
        PennerTween[] tweens = null;
        var tweenList = new List<PennerTween>();

        tweens = gameOverController.GetComponentsInChildren<PennerTween>();

        // Tweens from every panel go into one list so the wait loop below can watch them all
        // together.
        if (tweens.Length > 0)
        {
            // Add all tweens as our active tween list
            tweenList.AddRange(tweens);

            // Run the tweens in reverse
            foreach (PennerTween pt in tweens)
            {
                pt.ActivateReverse();
            }
        }

        tweens = nameEntryController.GetComponentsInChildren<PennerTween>();
        if (tweens.Length > 0)
        {
            // Add all tweens as our active tween list
            tweenList.AddRange(tweens);
            
            // Run the tweens in reverse
            foreach (PennerTween pt in tweens)
            {
                pt.ActivateReverse();
            }
        }

        tweens = highScoreController.GetComponentsInChildren<PennerTween>();
        if (tweens.Length > 0)
        {
            // Add all tweens as our active tween list
            tweenList.AddRange(tweens);

            // Run the tweens in reverse
            foreach (PennerTween pt in tweens)
            {
                pt.ActivateReverse();
            }
        }

        // Facebook tweens are handled differently: only those not at their start location are
        // reversed and waited on, and tweens already at their start are left alone.
        PennerTween[] facebookTweens = facebookController.GetComponentsInChildren<PennerTween>();
        foreach (PennerTween fpt in facebookTweens)
        {
            if (fpt != null && !fpt.isAtStartLocation)
            {
                // this one is on the screen, so tween it off
                tweenList.Add(fpt);
                fpt.ActivateReverse();
            }
        }

        // Start high score list transition
        highScoreController.Transition(HighScoreController.Direction.Down);

        // Wait until nothing's active
        bool anyActive;
        // Checks every gathered tween each frame until none reports isActive; the loop yields at
        // least once, even when the list is empty.
        do
        {
            anyActive = false;
            foreach (PennerTween pt in tweenList)
            {
                if (pt.isActive == true)
                {
                    anyActive = true;
                    break;
                }
            }

            yield return null;

        } while (anyActive == true);

        // While an Insanity state is active the background is left as it is and no wait happens.
        // Otherwise the switch to the normal start level must finish before the player fades in.
        if( GameStateManager.IsActive( eGameStateType.Insanity ) == false )
        {
            // Switch to normal background
            GameRoot.BackgroundManager.SwitchToWithFade(GameRoot.BackgroundManager.normalStartLevel, 0.0f);

            while (GameRoot.BackgroundManager.isSwitching)
            {
                yield return null;
            }
        }

        // Update is called directly here, right after the colour sliders are reset and before
        // FadeIn starts.
        GameRoot.PlayerMain.ResetColorSliders();

        GameRoot.PlayerMain.Update();
        GameRoot.PlayerMain.FadeIn();

        while (GameRoot.PlayerMain.IsFadingIn == true)
        {
            yield return null;
        }

        // Reset(true) runs only after IsFadingIn reads false. It is the last step before the
        // caller changes game states.
        GameRoot.PlayerMain.Reset(true);

    }

    public void PlayAgain()
    {
        if (!leaving)
        {
            StartCoroutine(PlayAgain_Coroutine());
        }
    }

    private IEnumerator PlayAgain_Coroutine()
    {
        leaving = true;
        yield return StartCoroutine(FadeOutUI());

        // After PopAll, a new GameStateNextRound and a new component of the last played game type
        // are added to the manager's object. Both are then handed to PushGameStateList in one
        // list, with the next-round state listed first.
        GameStateManager.PopAll();

        var gameStates = new List<GameStateBase>();

        GameStateNextRound nextRoundState = GameStateManager.Instance.gameObject.AddComponent<GameStateNextRound>();
        gameStates.Add(nextRoundState);

        // Don't show the info first
        nextRoundState.showInfoFirst = false;

        // GetTypeFromEnum turns GameRoot.LastGameTypePlayed into a component type, so the mode of
        // the round that just ended is set up again.
        GameStateBase gameState = GameStateManager.Instance.gameObject.AddComponent(GameStateManager.GetTypeFromEnum(GameRoot.LastGameTypePlayed)) as GameStateBase;
        gameStates.Add(gameState);

        GameStateManager.PushGameStateList(gameStates);
    }
    #endregion

    #region virtual function implementations
    /// <summary>
    /// Escape acts as Play Again only once the high score panel is active in the hierarchy, which
    /// DisplayHighScores brings about. PlayAgain's leaving flag ignores repeated presses.
    /// </summary>
    public override void OnFocusUpdate()
    {
        base.OnFocusUpdate();

        // Check for escape button
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) &&
            highScoreController.gameObject.activeInHierarchy)
        {
            PlayAgain();
        }
    }

    public override void OnFocusStart()
    {
        // Focus start clears the playing field. PennerTween.timeScale is then set back to 1 so the
        // game-over panel tweens run at normal speed.
        GameRoot.PlayerMain.DoExplosion();
        GameRoot.EnemySpawnerMain.KillAllEnemies();
        GameRoot.CreatureManager.ClearCreatures();

        // Normalize time scale
        PennerTween.timeScale = 1f;
    }

	/// <summary>
	/// Hides all four panels when the state becomes inactive; gameOverController must already have
	/// been set by ShowUI at this point.
	/// </summary>
	public override void OnActiveEnd()
	{
	    // Hide panels
		NGUITools.SetActive(gameOverController.gameObject, false);
		NGUITools.SetActive(highScoreController.gameObject, false);
		NGUITools.SetActive(nameEntryController.gameObject, false);
        NGUITools.SetActive(facebookController.gameObject, false);

        FadeController.HideAll();
    }
    #endregion

    #region other public functions
    /// <summary>
    /// Moves from name entry to the results view: name entry is hidden, the Facebook, game-over and
    /// high score panels are shown, and Show starts the high score animation.
    /// </summary>
    public void DisplayHighScores()
    {
        // Hide / unhide panels
        NGUITools.SetActive(nameEntryController.gameObject, false);
        NGUITools.SetActive(facebookController.gameObject, true);
        NGUITools.SetActive(gameOverController.gameObject, true);

        NGUITools.SetActive(highScoreController.gameObject, true);

        // Animate HighScores panel
        highScoreController.Show();
    }


    public void ShowUI()
    {
        // Easy mode uses its own game-over panel and shows only that one. Every other type uses
        // the normal panel, deactivates the easy one and starts with name entry.
        if (GameRoot.GetGameType() == eGameStateType.Easy)
        {
            UIPanel panel = GetScenePanelByName( cGameOverEasyPanelName );
			gameOverController = panel.GetComponent<GameOverController>();

			// Show only the game over panel
            NGUITools.SetActive(gameOverController.gameObject, true);
			NGUITools.SetActive( highScoreController.gameObject, false );
			NGUITools.SetActive(nameEntryController.gameObject, false);
			NGUITools.SetActive(facebookController.gameObject, false);

			// Update the score visuals
			UnityEngine.Transform scoreLabel = Utilities.FindInChildren(gameOverController.transform, "ScoreLabel");
			// The play-again button is found and rewired only inside this block, so if ScoreLabel
			// is missing the button is left as it is.
			if (scoreLabel != null)
			{
				UILabel label = scoreLabel.gameObject.GetComponent<UILabel>();
                // The score is formatted with group separators, for example 12345 becomes "12,345"
                // under a culture that groups with commas.
                if (GameRoot.PlayerMain.Score > 0)
                    label.text = "You got " + GameRoot.PlayerMain.Score.ToString("#,##0") + " points!\nGreat job!";
                else
                    label.text = "Good try!\nMaybe play the tutorial?";

                // With no score the play-again button is rewired to open the tutorial and
                // relabelled to match; with a score it plays again.
                UnityEngine.Transform playAgainButton = Utilities.FindInChildren(gameOverController.transform, "PlayAgainButton");
                if (playAgainButton != null)
                {
                    UIButtonMessage buttonMessage = playAgainButton.GetComponentInChildren<UIButtonMessage>();
                    // Both tests use <= 0, the exact complement of the > 0 test on the label, so a
                    // negative score takes the tutorial path as well.
                    buttonMessage.functionName = GameRoot.PlayerMain.Score <= 0 ? "PlayTutorial" : "PlayAgain";

                    UILabel buttonLabel = playAgainButton.GetComponentInChildren<UILabel>();
                    buttonLabel.text = GameRoot.PlayerMain.Score <= 0 ? "TUTORIAL" : "PLAY AGAIN";
                }
			}
        }
        else
        {
            UIPanel panel = GetScenePanelByName( cGameOverPanelName );
	    	gameOverController = panel.GetComponent<GameOverController>();

            panel = GetScenePanelByName(cGameOverEasyPanelName);
            // The easy panel is turned off directly with GameObject.SetActive, so only the normal
            // game-over panel can show in this mode.
            panel.gameObject.SetActive( false );

            // hides game over screen while animating high scores
            NGUITools.SetActive(gameOverController.gameObject, false);

            // Hide prematurely
            NGUITools.SetActive(highScoreController.gameObject, false);

            // Show name entry panel and facebook card
            NGUITools.SetActive(nameEntryController.gameObject, true);
            NGUITools.SetActive(facebookController.gameObject, true);

            // Setup name entry
            nameEntryController.Refresh();
            // Name entry receives score, kills and furthest round, whereas the arcade-complete
            // panel receives best streak instead of furthest round.
            nameEntryController.UpdateScore(GameRoot.PlayerMain.Score,
                GameRoot.PlayerMain.Kills, GameRoot.PlayerMain.FurthestRound);

            // Setup name entry colors
            nameEntryController.UpdateKillerColor(killerColor);
        }
    }

    public void ExitFacebookUI()
    {
        // Only the first PennerTween found under the Facebook panel is reversed.
        facebookController.GetComponentInChildren<PennerTween>().ActivateReverse();
    }

    public void SetKiller( Enemy killer )
    {
        // The killer's TrueColor is kept here for ShowUI and also copied to GameRoot.killerColor.
        killerColor = killer.TrueColor;
        GameRoot.killerColor = killerColor;
    }
    #endregion
}
