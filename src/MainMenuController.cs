/*
 * Runs the main menu. Each click handler records the chosen target state and reverses the child
 * tweens to slide the buttons out. Update waits until the remembered tween stops, then changes the
 * game state or, if nothing was chosen, re-enables the buttons. Every slide disables the buttons
 * first, so no second choice can be made mid-animation. Challenge, Insanity and Easy are pushed
 * behind a next-round intro state; every other choice replaces the current state.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GameUI/MainMenuController")]
public class MainMenuController : MonoBehaviour
{
    public GameObject buttonRoot;
    public GameObject socialRoot;
    public GameObject quitRoot;
    public SoundController soundController;

    /// <summary>
    /// Filled once in Awake and includes inactive buttons.
    /// </summary>
    List<UIButton> buttons = new List<UIButton>();

    private Vector3 buttonRootOriginalPosition;
    private Vector3 socialRootOriginalPosition;

    /// <summary>
    /// None means no choice is pending; Update uses this to decide between enabling the buttons and
    /// changing state.
    /// </summary>
    private eGameStateType gameTypeSelected;

    void Awake()
    {
        gameTypeSelected = eGameStateType.None;
        buttonRootOriginalPosition = buttonRoot.transform.localPosition;
        socialRootOriginalPosition = socialRoot.transform.localPosition;

        buttons.AddRange(buttonRoot.GetComponentsInChildren<UIButton>(true));

        // Moves the sound control 50 units left of its placed position.
        soundController.transform.localPosition += new Vector3(-50.0f, 0.0f, 0.0f);
    }

    void OnClickTutorial()
    {
        gameTypeSelected = eGameStateType.HowToPlay;
        SlideOutButtons();
    }

    void OnClickPlay()
    {
        gameTypeSelected = eGameStateType.ChallengeOptions;
        SlideOutButtons();
    }

    void OnClickScores()
    {
        gameTypeSelected = eGameStateType.HighScore;
        SlideOutButtons();
    }

    void OnClickPractice()
    {
        gameTypeSelected = eGameStateType.Practice;
        SlideOutButtons();
    }

    void OnClickBack()
    {
        gameTypeSelected = eGameStateType.Title;
        SlideOutButtons();
    }

    void Quit()
    {
        Application.Quit();
    }

    public void SlideInButtons()
    {   
        foreach (UIButton b in buttons)
        {
            b.isEnabled = false;
        }
        // Every child tween, inactive ones included, is started. The field ends up holding the
        // last tween found; its duration times the vignette fade, and Update waits on its
        // isActive.
        foreach (PennerTween tween in GetComponentsInChildren<PennerTween>(true))
        {
            tween.Activate();
            this.tween = tween;
        }

        if (vignetteController != null)
        {
            vignetteController.FadeIn(this.tween.options.duration);
        }
    }

    public void SlideOutButtons()
    {
        foreach (UIButton b in buttons)
        {
            b.isEnabled = false;
        }
        foreach (PennerTween tween in GetComponentsInChildren<PennerTween>(true))
        {
            tween.ActivateReverse();
            this.tween = tween;
        }

        // Title, HighScore and ChallengeOptions skip the vignette fade-out; any other choice fades
        // it over the remembered tween's duration.
        if (gameTypeSelected != eGameStateType.Title && gameTypeSelected != eGameStateType.HighScore && gameTypeSelected != eGameStateType.ChallengeOptions &&
            vignetteController != null)
        {
            vignetteController.FadeOut(tween.options.duration);
        }
    }

    public void ResetButtons()
    {
        // Puts the slid roots back and clears the pending choice, so Update re-enables the buttons
        // once no tween is running.
        buttonRoot.transform.localPosition = buttonRootOriginalPosition;
        socialRoot.transform.localPosition = socialRootOriginalPosition;
        gameTypeSelected = eGameStateType.None;
    }

    PennerTween tween;
    public VignetteController vignetteController;

    void Update()
    {
        // Nothing below runs while the remembered tween is still animating.
        if (tween == null || !tween.isActive)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnClickBack();
                // The state switches once the slide-out it just started has finished.
                return;
            }
            if (gameTypeSelected == eGameStateType.None)
            {
                foreach (UIButton b in buttons)
                {
                    b.isEnabled = true;
                }
            }
            else
            {
                // These three game types get a next-round intro in front of them rather than a
                // plain state swap.
                if (gameTypeSelected == eGameStateType.Challenge || gameTypeSelected == eGameStateType.Insanity || gameTypeSelected == eGameStateType.Easy)
                {
                    // Clear any states off the stack
                    GameStateManager.PopAll();

                    // Create state list (first state is next round intro, the second is the given challenge (depends on what we passed in on menu))
                    List<GameStateBase> gameStateList = new List<GameStateBase>();

                    GameStateNextRound gameStateNextRound = GameStateManager.Instance.gameObject.AddComponent<GameStateNextRound>();
                    gameStateList.Add(gameStateNextRound);
                    gameStateNextRound.showInfoFirst = false;

                    // The challenge state's component type is looked up from the enum and added to
                    // the manager's own object, next to the intro state.
                    GameStateBase gameStateInstance = GameStateManager.Instance.gameObject.AddComponent(GameStateManager.GetTypeFromEnum(gameTypeSelected)) as GameStateBase;
                    gameStateList.Add(gameStateInstance);

                    // Push state list onto GameStateManager
                    GameStateManager.PushGameStateList(gameStateList);
                }
                else
                {
                    // Any other choice replaces the top state directly.
                    GameStateManager.PopAndPushGameState(gameTypeSelected);
                }
            }
        }
    }
}
