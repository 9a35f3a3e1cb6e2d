/*
 * Drives the difficulty-choice screen. On enable it sizes the colour swatches to the screen and
 * slides the back button in, and clicks or Escape count only after that slide ends. A choice
 * records the game type, slides the back button out, reverses every child tween and fades the
 * vignette when a game is starting. It then either rebuilds the state stack with a next-round
 * intro followed by the chosen game state, or swaps in the main menu. The sliding and
 * backButtonVisible flags keep a second click from starting another transition midway.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GameUI/ChallengeOptionsController")]
public class ChallengeOptionsController : MonoBehaviour
{
    public VignetteController vignetteController;
    public GameObject backButtonGameObject;
    public GameObject backButtonTween;
    public UISprite[] swatchSprites;
    public float marginSize;

    /// <summary>
    /// Set for the whole slide-out so SlideOutButtons starts it at most once; it is cleared at its
    /// end or in OnDisable.
    /// </summary>
    bool sliding;
    /// <summary>
    /// True only between the end of the slide-in and the start of the slide-out; every click
    /// handler ignores input outside that window.
    /// </summary>
    bool backButtonVisible;

    eGameStateType gameTypeSelected = eGameStateType.Challenge;

    void OnClickEasy()
    {
        if (sliding || !backButtonVisible)
        {
            return;
        }

        gameTypeSelected = eGameStateType.Easy;
        GameRoot.LastGameTypePlayed = eGameStateType.Easy;
        SlideOutButtons(); 
    }

    void OnClickMedium()
    {
        if (sliding || !backButtonVisible)
        {
            return;
        }

        gameTypeSelected = eGameStateType.Challenge;
        GameRoot.LastGameTypePlayed = eGameStateType.Challenge;
        SlideOutButtons(); 
    }

    private void OnClickHard()
    {
        if (sliding || !backButtonVisible)
        {
            return;
        }
                
        gameTypeSelected = eGameStateType.Insanity;
        GameRoot.LastGameTypePlayed = eGameStateType.Insanity;
        SlideOutButtons(); 
    }

    void OnClickBack()
    {
        if (sliding || !backButtonVisible)
        {
            return;
        }
                
        // Back leaves LastGameTypePlayed at Challenge and targets MainMenu, which the slide-out
        // treats as not going to a game.
        GameRoot.LastGameTypePlayed = eGameStateType.Challenge;
        gameTypeSelected = eGameStateType.MainMenu;
        SlideOutButtons();
    }

    // Update is called once per frame
    void Update()
    {
        // Handle BACK button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape goes through the same guard as the on-screen back button, so it does nothing
            // during a slide.
            OnClickBack();
        }
    }

    void OnEnable()
    {
        StartCoroutine(UpdateSwatchSizes_Coroutine());
        StartCoroutine(SlideBackButtonIn_Coroutine());
    }

    IEnumerator UpdateSwatchSizes_Coroutine()
    {
        // Measures one frame after enabling rather than inside OnEnable itself.
        yield return null;

        // Converts pixels to UI units: with manualHeight 720 on a 1080-pixel-high screen the
        // factor is 0.667.
        float scaleFactor = (float)GameRoot.UIRootMain.manualHeight / (float)Screen.height;
        // Three swatches share the width left after five margins; for example, 1920 wide with
        // marginSize 30 gives (1920 - 150) / 3 = 590 pixels each.
        float swatchWidth = (Screen.width - marginSize * 5) / 3;
        Vector3 backButtonScreenPos = GameRoot.UICameraMain.cachedCamera.WorldToScreenPoint(backButtonGameObject.transform.position);
        // Each swatch fills the height between the back button's screen y and the top of the
        // screen, less two margins.
        float swatchHeight = Screen.height - marginSize * 2 - backButtonScreenPos.y;

        foreach (UISprite swatch in swatchSprites)
        {
            swatch.transform.localScale = new Vector3(swatchWidth * scaleFactor, swatchHeight * scaleFactor, 0);
            BoxCollider button = Utilities.FindComponentInAncestors<BoxCollider>(swatch);
            // Refits the collider on the ancestor to the rescaled swatch so the tap area matches
            // what is drawn.
            NGUITools.AddWidgetCollider(button.gameObject);
        }
    }

    IEnumerator SlideBackButtonIn_Coroutine()
    {
        yield return null;
        // Waits for the screen's own tweens before moving the back button in, and waits again so
        // backButtonVisible turns true only once the button has arrived.
        yield return StartCoroutine(Utilities.WaitForTweensToComplete(gameObject));

        PennerTween pt = PennerTween.Begin(backButtonTween, new PennerTweenOptions()
        {
            duration = 0.33f,
            isEndValueRelative = true,
            useCurrentPositionAsStartValue = true,
            type = EaseType.EaseInOutBackElastic,
            endValue = new Vector3(-400, 0, 0)
        });
        pt.ActivateForward();

        yield return StartCoroutine(Utilities.WaitForTweensToComplete(gameObject));

        backButtonVisible = true;
    }

    void SlideOutButtons()
    {
        if (!sliding)
        {
            StartCoroutine(SlideOutButtons_Coroutine());
        }
    }

    IEnumerator SlideOutButtons_Coroutine()
    {
        sliding = true;
            
        // Moves the back button 400 units right in 0.05 s, undoing the 400-unit leftward slide-in.
        PennerTween pt = PennerTween.Begin(backButtonTween, new PennerTweenOptions()
        {
            duration = 0.05f,
            isEndValueRelative = true,
            useCurrentPositionAsStartValue = true,
            type = EaseType.EaseInOutBackElastic,
            endValue = new Vector3(400, 0, 0)
        });
        pt.ActivateForward();

        yield return StartCoroutine(Utilities.WaitForTweensToComplete(gameObject));

        backButtonVisible = false;

        bool isGoingToGame =
            gameTypeSelected == eGameStateType.Challenge ||
            gameTypeSelected == eGameStateType.Insanity ||
            gameTypeSelected == eGameStateType.Easy;

        // Plays every child tween backward, inactive ones included. pt ends as the last one found,
        // and its duration times the vignette fade; if none is found it stays the back-button
        // tween.
        foreach (PennerTween tween in GetComponentsInChildren<PennerTween>(true))
        {
            tween.ActivateReverse();
            pt = tween;
        }

        if (isGoingToGame && vignetteController != null)
        {
            vignetteController.FadeOut(pt.options.duration);
        }

        yield return StartCoroutine(Utilities.WaitForTweensToComplete(gameObject));

        if (isGoingToGame)
        {
            // The whole stack is cleared first, so the game starts on a fresh stack with the
            // next-round intro pushed first and the chosen mode's state after it.
            GameStateManager.PopAll();

            // Create list to push on
            List<GameStateBase> gameStates = new List<GameStateBase>();

            // Add the stage intro state, but don't let it show info before round starts
            GameStateNextRound nextRoundState = GameStateManager.Instance.gameObject.AddComponent<GameStateNextRound>();
            gameStates.Add(nextRoundState);
            nextRoundState.showInfoFirst = false;

            // Create and initialize the gameState for the current level, and push it on the game state stack
            GameStateBase gameState = GameStateManager.Instance.gameObject.AddComponent(GameStateManager.GetTypeFromEnum(gameTypeSelected)) as GameStateBase;
            gameStates.Add(gameState);

            // Push the whole list
            GameStateManager.PushGameStateList(gameStates);
        }
        else
        {
            // Non-game choices (only MainMenu here) replace the top state instead of clearing the
            // stack.
            GameStateManager.PopAndPushGameState(gameTypeSelected);
        }
            
        sliding = false;
    }

    void OnDisable()
    {
        // Resets the flag so that sliding is false whenever the screen is next enabled.
        sliding = false;
    }
}
