/*
 * Handles game-over name entry. The submit buttons and their scale, offset and sound helpers are
 * enabled only while the trimmed input is non-empty, and this is rechecked whenever the text
 * changes or the login status event fires. OnEnable refills an empty field with the last saved
 * name. OnSubmit runs once per enable: it records the score in the community store, the local
 * high-score table and UnitySocial, remembers the name, then hands control back to the game-over
 * state through one of three exit coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GameUI/NameEntryController")]
public class NameEntryController : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key holding the last non-empty submitted name.
    /// </summary>
    const string cLastEnteredName = "LastEnteredName";

    public UIInput inputField;
    public UIButton[] submitButtons;
    public UILabel reportLabel;
    public UILabel scoreLabel;
    public UILabel killerReportLabel;
    /// <summary>
    /// Set by the first submit and cleared in OnEnable, so each showing accepts a single
    /// submission.
    /// </summary>
    bool buttonPressed = false;

    void Awake()
    {   
        // The handler is never removed, so it keeps firing while the object
        // exists; Refresh runs only when it is active.
        FacebookController.onFacebookLogInStatusChanged += RefreshForFacebook;
    }

    void RefreshForFacebook(bool newState)
    {
        if (gameObject.activeInHierarchy)
        {
            Refresh();
        }
    }

    void OnEnable()
    {
        buttonPressed = false;

        // We want to proactively assign the last entered name field because if the player opens facebook to click the invite button, the input
        // field will get cleared on disable.
        if (inputField != null && string.IsNullOrEmpty(inputField.text) && PlayerPrefs.HasKey(cLastEnteredName))
        {
            string previousName = PlayerPrefs.GetString(cLastEnteredName);
            inputField.text = previousName;
        }
        
        // On Android and iPhone the field is left unselected; on other platforms it is selected as
        // soon as the screen opens.
        bool touchEnabled = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
        inputField.selected = !touchEnabled;
    }

    public void Refresh()
    {
        foreach (UIButton submitButton in submitButtons)
        {
            // Whitespace-only text counts as empty, so a name made only of spaces keeps every
            // submit button off.
            submitButton.enabled = !string.IsNullOrEmpty(inputField.text.Trim());
            UIButtonScale buttonScale = submitButton.GetComponent<UIButtonScale>();
            if (buttonScale != null)
                buttonScale.enabled = submitButton.enabled;
            UIButtonOffset buttonOffset = submitButton.GetComponent<UIButtonOffset>();
            if (buttonOffset != null)
                buttonOffset.enabled = submitButton.enabled;
            UIButtonSound buttonSpecialSound = submitButton.GetComponent<UIButtonSound>();
            if (buttonSpecialSound != null)
                buttonSpecialSound.enabled = submitButton.enabled;

            // Redraws the button and text colours to match the enabled state just chosen.
            submitButton.UpdateColor(submitButton.enabled, false);
            submitButton.UpdateTextColor(submitButton.enabled, false);
        }

        // Recording the text here means Update calls Refresh again only after the next edit.
        previousInputFieldText = inputField.text;
    }

    /// <summary>
    /// Starts as null, so the first Update that sees a text string calls Refresh.
    /// </summary>
    string previousInputFieldText;
    void Update()
    {
        if (inputField.text != previousInputFieldText)
        {
            Refresh();
        }
    }

    public void OnSubmit(SubmitScoreResult result)
    {
        if (!buttonPressed)
        {
            buttonPressed = true;

            string newName = inputField.text;

            // update local high score, write
            Elsalia.Social.User user = null;
            // Fills user through the ref argument for this name; the statistic is added to it and
            // the store is written straight afterwards.
            Elsalia.Social.Community.Active.CreateOrGetUser(newName, ref user);
            const string scoreBoard = "Score";

            // The score is filed under the board name, along with the current game type's
            // difficulty as a number.
            user.AddStatistic(scoreBoard, GameRoot.PlayerMain.Score, GameRoot.GetDifficultyIntForCurrentGameType());
            Elsalia.Social.Community.Write();

            // An empty name still goes into the score tables but never replaces the remembered
            // name.
            if (!string.IsNullOrEmpty(newName))
            {
                PlayerPrefs.SetString(cLastEnteredName, newName);
                PlayerPrefs.Save();
            }

            GameRoot.SaveHighScore(newName);

            UnitySocial.SubmitHighScore(GameRoot.PlayerMain.Score, GameRoot.LastGameTypePlayed);

            // transition back to game
            switch (result)
            {
                case SubmitScoreResult.ListHighScores:
                    StartCoroutine(ExitToHighScores_Coroutine());
                    break;
                case SubmitScoreResult.PlayAgain:
                    StartCoroutine(ExitToPlayAgain_Coroutine());
                    break;
                default:
                    StartCoroutine(ExitToMainMenu_Coroutine());
                    break;
            }
        }
    }

    IEnumerator ExitToPlayAgain_Coroutine()
    {
        // Both quick exits hand off directly to the active game-over state and finish in the same
        // frame.
        GameStateGameOver gameOver = GameStateManager.GetActiveGameState<GameStateGameOver>();
        gameOver.PlayAgain();
        yield break;
    }

    IEnumerator ExitToMainMenu_Coroutine()
    {
        GameStateGameOver gameOver = GameStateManager.GetActiveGameState<GameStateGameOver>();
        gameOver.BackToMainMenu(eGameStateType.MainMenu);
        yield break;
    }

    IEnumerator ExitToHighScores_Coroutine()
    {
        GameStateGameOver gameOver = GameStateManager.GetActiveGameState<GameStateGameOver>();
        // Waits for this UI's tweens to finish reversing before showing the scores, then
        // deactivates this object.
        yield return StartCoroutine(Exit_UI());
        gameOver.DisplayHighScores();
        NGUITools.SetActive(gameObject, false);
    }

    IEnumerator Exit_UI()
    {
        List<PennerTween> tweens = new List<PennerTween>(this.GetComponentsInChildren<PennerTween>());
        foreach (PennerTween tween in tweens)
        {
            tween.ActivateReverse();
        }

        bool anyActive = false;
        // The loop yields at least once and checks every tween each frame, so it ends one frame
        // after the last tween stops.
        do
        {
            anyActive = false;
            foreach (PennerTween tween in tweens)
            {
                if (tween.isActive)
                {
                    anyActive = true;
                    break;
                }
            }
            yield return null;
        }
        while (anyActive);
    }

    public void UpdateScore(int score, int kills, int furthestRound)
    {
        if (scoreLabel)
        {
            // Uses thousands separators; for example, 12345 is shown as 12,345 in an English
            // culture.
            scoreLabel.text = "You got " + score.ToString("#,##0") + " points!";
        }
        if (reportLabel)
        {
            reportLabel.text = GameRoot.GetScoreReportString();
        }
    }

    public void UpdateKillerColor(Color killerColor)
    {
        if (killerReportLabel)
        {
            // Looks up the colour entry for the colour that beat the player and builds a readable
            // formula for it.
            ColorMap.ColorPair killerPair = ColorMap.Instance.FindColorPairByInputColor(killerColor);
            string readableFormulaString = string.Empty;
            int childDepth = 0;
            Utilities.GetFormulaForColor(killerPair, out readableFormulaString, out childDepth);
            string killerReport = string.Empty;
            // A tip is shown only when childDepth is above 1; otherwise the label is cleared.
            if (childDepth > 1)
            {
                killerReport = "Tip: " + readableFormulaString;
            }
            killerReportLabel.text = killerReport;
        }
    }
}
