/*
 * Pauses and resumes play from the pause button, the continue button, the Escape or Menu key, and
 * the app losing focus or being paused, and returns to the main menu from the paused screen. Every
 * request goes through OnPause, which starts one transition coroutine at a time. While a
 * transition runs, isTransitioningToPause blocks further requests and turns off the pause button's
 * collider. Pausing sets TimeManager.Paused at once, hides the HUD and then shows the paused
 * anchors, while resuming reshows the HUD and clears Paused only after its tweens finish.
 * OnPauseStateChange reports the new state at the end of each completed transition.
 */
using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>
[AddComponentMenu("GameUI/PauseController")]
public class PauseController : MonoBehaviour
{
    public event System.Action<bool> OnPauseStateChange;

    public UIButtonDelegate pauseButton;
    public UIButtonDelegate continueButton;
    public UIButtonDelegate mainMenuButton;

    public GameObject volumeButton;

    public GameObject[] whenPausedAnchors;

    /// <summary>
    /// Read from pauseButton in Awake; the isTransitioningToPause setter uses it, so the flag can't
    /// be set before Awake.
    /// </summary>
    private Collider pauseCollider;

    public VignetteController vignetteController;

    private bool _isTransitioningToPause;

    public bool isTransitioningToPause
    {
        get { return _isTransitioningToPause; }
        private set
        {
            _isTransitioningToPause = value;
            pauseCollider.enabled = !_isTransitioningToPause;
        }
    }

    void Awake()
    {
        pauseCollider = pauseButton.GetComponent<Collider>();
    }

    void Start()
    {
        // With false no handlers are added, so the paused view starts hidden and unsubscribed.
        ActivateButtons(false);
    }

    void OnEnable()
    {
        // Only the pause button is wired here; continue and main menu get their handlers each time
        // ActivateButtons(true) runs.
        pauseButton.clickDelegate += OnPause;
    }

    public void OnDisable()
    {
        pauseButton.clickDelegate -= OnPause;
        continueButton.clickDelegate -= OnPause;
        mainMenuButton.clickDelegate -= OnMainMenu;
        ActivateButtons(false);
    }

    protected void Update()
    {
        // Both keys toggle, since OnPause resumes when already paused.
        if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
        {
            OnPause();
        }
    }

    public void ActivateButtons(bool activate)
    {
        for(int i = 0; i < whenPausedAnchors.Length; i++)
        {
            whenPausedAnchors[i].SetActive(activate);
        }

        volumeButton.SetActive(activate);

        // Handlers are added on every activation; hiding the anchors disables the continue and
        // main-menu buttons, whose UIButtonDelegate then drops them, so each pause holds one.
        if (activate)
        {
            continueButton.clickDelegate += OnPause;
            mainMenuButton.clickDelegate += OnMainMenu;
        }
    }

    void OnPause()
    {
        OnPause(true);
    }

    void OnPause(bool canReshowHUD)
    {
        // A second request during a running transition is dropped rather than queued.
        if (isTransitioningToPause)
            return;

        StartCoroutine(OnPause_Coroutine(canReshowHUD));
    }

    System.Collections.IEnumerator OnPause_Coroutine(bool canReshowHUD)
    {
        isTransitioningToPause = true;

        // With a dead player no toggle happens; the flag is cleared so later requests still work,
        // and OnPauseStateChange isn't raised.
        if (GameRoot.PlayerMain.GetComponent<Health>().number <= 0)
        {
            isTransitioningToPause = false;
            yield break;
        }

        FadeController fade = FindObjectOfType(typeof(FadeController)) as FadeController;
        GameStatePlay gsp = GameStateManager.GetActiveGameState<GameStatePlay>();

        // The branch is chosen by the current pause state, so the same call either pauses or
        // resumes.
        if (!TimeManager.Paused)
        {
            TimeManager.Paused = true;
            fade.Fade(0.2f, 0.25f);

            if (vignetteController != null)
            {
                vignetteController.FadeIn(0.25f);
            }
            
            if (gsp != null)
            {
                GameRoot.HUD.StartToHideButtons(
                    HUDElement.Score
                );
                yield return StartCoroutine(Utilities.WaitForTweensToComplete(GameRoot.HUD.gameObject));
            }

            // In the play state the paused buttons appear only after the HUD hide tweens end.
            ActivateButtons(true);
        }
        else
        {
            if (vignetteController != null)
            {
                vignetteController.FadeOut(0.5f);
            }
            
            // canReshowHUD is false only on the main-menu path, which leaves the HUD hidden.
            if (gsp != null && canReshowHUD)
            {
                GameRoot.HUD.StartToShowButtons();
            }

            ActivateButtons(false);

            fade.Fade(0f, 0.25f);

            if (canReshowHUD)
            {
                yield return StartCoroutine(Utilities.WaitForTweensToComplete(GameRoot.HUD.gameObject));
            }

            // Paused is cleared last, so the game stays paused while the HUD comes back.
            TimeManager.Paused = false;
        }

        if(OnPauseStateChange != null)
        {
            OnPauseStateChange(TimeManager.Paused);
        }

        isTransitioningToPause = false;

        yield break;
    }

    void OnApplicationPause(bool appPaused)
    {
        // Only ever pauses here; regaining focus or resuming the app doesn't unpause.
        if(appPaused && !TimeManager.Paused)
        {
            OnPause();
        }
    }

    void OnApplicationFocus(bool appFocused)
    {
        if(!appFocused && !TimeManager.Paused)
        {
            OnPause();
        }
    }

    void OnMainMenu()
    {
        // Ignored unless the play state has focus.
        if (GameStateManager.GetFocusedGameState() as GameStatePlay == null)
            return;

        StartCoroutine(OnMainMenu_Coroutine());
    }

    System.Collections.IEnumerator OnMainMenu_Coroutine()
    {
        ActivateButtons(false);
        // Hiding the pause button keeps a new pause from starting while leaving.
        pauseButton.gameObject.SetActive(false);

        GameRoot.HUD.StartToHideButtons();
        GameRoot.PlayerMain.Reset(true);
        GameRoot.EnemySpawnerMain.ShutDown();

        // The background switch and the wait for it are skipped in the Insanity state.
        if (!GameStateManager.IsActive(eGameStateType.Insanity))
        {
            GameRoot.BackgroundManager.SwitchToWithFade(GameRoot.BackgroundManager.normalStartLevel, 0f);
            while (GameRoot.BackgroundManager.isSwitching)
                yield return null;
        }

        pauseButton.gameObject.SetActive(true);

        if (TimeManager.Paused)
        {
            // This coroutine never sets the flag, so it is cleared to get past OnPause's guard;
            // with canReshowHUD false the resume coroutine never yields, so Paused is already
            // false when the main menu is pushed, unless the health check ends it first.
            isTransitioningToPause = false;
            OnPause(false);
        }

        GameStateManager.PopAndPushGameState(eGameStateType.MainMenu);
    }
}
