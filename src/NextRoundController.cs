/*
 * Runs the between-rounds screen. ShowUI_Coroutine waits for the HUD tweens and shows the
 * round-complete label. It then computes the round bonus and plays it through ShowBonus, adds a
 * perfect-round bonus of the same amount when earned, and reveals the next-round button.
 * FullSpeed_Coroutine lets a tap, click or Escape make the remaining waits ten times shorter
 * through waitingToLeaveDurationFactor. Exit reverses the screen's tweens, hides everything, plays
 * a sound, resets the player and pops the game state; exiting blocks overlapping exits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GameUI/NextRoundController")]
public class NextRoundController : MonoBehaviour
{
    public GameObject nextRoundButton;
    public GameObject bonusRoot;
    public GameObject bonusTextRoot;
    public UILabel roundBonusLabel;
    public UILabel roundBonusPointsLabel;
    public Vector3 bonusStartOffset;
    public UILabel perfectBonusLabel;
    public UILabel perfectBonusPointsLabel;
    public Vector3 perfectBonusStartOffset;
    public GameObject roundCompleteLabel;
    public GameObject hudScoreRoot;

    public AudioSource nextRoundSound;
    /// <summary>
    /// Bonus from the last non-looping round; when the spawner is looping, this value is reused
    /// instead of recomputed.
    /// </summary>
    int lastAmountGifted = 0;

    public float beatDuration = 0.7f;
    public float bonusMoveAndFadeDuration = 0.7f;
    public float bonusPointFadeInDuration = 0.7f;

    /// <summary>
    /// True from the start of ShowUI_Coroutine until the next-round button is shown.
    /// </summary>
    public bool runningIntro { get; private set; }
    /// <summary>
    /// Multiplies every wait and divides every timer step. A value of 1 is normal speed; 0.1 makes
    /// the rest of the intro ten times faster.
    /// </summary>
    float waitingToLeaveDurationFactor = 1.0f;

    public IEnumerator ShowUI_Coroutine()
    {
        runningIntro = true;
        waitingToLeaveDurationFactor = 1.0f;

        // The label's parent is activated before the HUD wait; the label itself is shown after the
        // wait.
        roundCompleteLabel.transform.parent.gameObject.SetActive(true);
        
        yield return StartCoroutine(Utilities.WaitForTweensToComplete(GameRoot.HUD.gameObject));

        GameRoot.PlayerMain.DoWinAnimation();
        GameRoot.CreatureManager.StartCheering();
        NGUITools.SetActive(roundCompleteLabel, true);
        UILabel roundLabel = roundCompleteLabel.GetComponentInChildren<UILabel>();
        // Shows FurthestRound plus one, so FurthestRound 2 reads ROUND 3 COMPLETE.
        roundLabel.text = "ROUND " + (GameRoot.PlayerMain.FurthestRound + 1).ToString() + " COMPLETE";
        PennerTween roundLabelTween = roundCompleteLabel.GetComponent<PennerTween>();

        NGUITools.SetActive(bonusRoot, true);
        // The bonus texts start hidden, and ShowBonus activates each one as it plays.
        NGUITools.SetActiveChildren(bonusTextRoot, false);
        
        while (roundLabelTween.isActive)
        {
            yield return null;
        }

        GameRoot.CreatureManager.NewCreatureOpportunity(GameRoot.PlayerMain.FurthestRound);

        // Started only here, so input during the round label tween does not speed anything up.
        StartCoroutine(FullSpeed_Coroutine());
        ColorSheepTweakables tweak = ColorSheepTweakables.Instance;
        if (!GameRoot.EnemySpawnerMain.IsLooping)
        {   
            // For example, roundNumber 5 of roundCount 10 gives trueRoundNumber 4 and a curve
            // input of 0.4. With a curve value of 0.5, maxPointsPerRound 3000 and a modifier of 1,
            // fAmount is 1500; 1500/100 rounds to 15, and times 100 gives 1500.
            int trueRoundNumber = Mathf.Max(0, GameRoot.EnemySpawnerMain.roundNumber - 1);
            float roundNrmT = Mathf.Clamp01((float)trueRoundNumber / (float)GameRoot.EnemySpawnerMain.roundCount);
            float curveVal = tweak.pointsPerRoundCurve.Evaluate(roundNrmT);

            float fAmount = curveVal * tweak.maxPointsPerRound;
            // Rounds to the nearest hundred, so 1234 becomes 1200.
            lastAmountGifted = Mathf.RoundToInt(fAmount * GameRoot.GetScoreDifficultyModifier() / 100f) * 100;
        }
        int amount = lastAmountGifted;
        
        // Read once before any bonus is shown, so both the hiding of the round bonus name and the
        // perfect bonus rest on this single value.
        bool playerWasPerfectThisRound = GameRoot.PlayerMain.PerfectRoundSoFar;

        yield return new WaitForSeconds(beatDuration * waitingToLeaveDurationFactor);
        // The round bonus name fades out afterwards only when a perfect bonus is about to follow.
        yield return StartCoroutine(ShowBonus(roundBonusLabel, roundBonusPointsLabel, bonusStartOffset, amount, playerWasPerfectThisRound));
        if(playerWasPerfectThisRound)
        {
            yield return new WaitForSeconds(beatDuration * waitingToLeaveDurationFactor);
            // The perfect bonus passes the same amount again, and its name stays visible.
            yield return StartCoroutine(ShowBonus(perfectBonusLabel, perfectBonusPointsLabel, perfectBonusStartOffset, amount, false));
        }
        
        // The button's grandparent is the object that shows the button.
        NGUITools.SetActive(nextRoundButton.transform.parent.parent.gameObject, true);

        runningIntro = false;
    }

    #region BonusRounds
    /// <summary>
    /// Flies the name label in from its placed position plus startPosOffset with a bounce and a
    /// fade-in. It then fades in the points text, passes points to SetScoreDirectly and, if asked,
    /// fades the name out, waiting beatDuration times the speed factor between steps.
    /// </summary>
    IEnumerator ShowBonus(UILabel bonusNameLabel, UILabel bonusPointLabel, Vector3 startPosOffset, int points, bool hideNameWhenDone)
    {
        // The label's placed position is the end point, so the offset only sets where the flight
        // begins.
        Vector3 bonusEndPos = bonusNameLabel.cachedTransform.localPosition;
        Vector3 bonusStartPos = bonusEndPos + startPosOffset;

        bonusNameLabel.gameObject.SetActive(true);
        bonusNameLabel.alpha = 0;

        // Fly in label
        float t = -Time.deltaTime;
        while (t < bonusMoveAndFadeDuration)
        {
            // Dividing by the factor makes time run ten times faster once sped up; pct is clamped
            // because the last step can overshoot.
            t += Time.deltaTime / waitingToLeaveDurationFactor;
            float pct = Mathf.Clamp01(t / bonusMoveAndFadeDuration);
            bonusNameLabel.alpha = pct;
            bonusNameLabel.cachedTransform.localPosition = Vector3.Lerp(bonusStartPos, bonusEndPos, Utilities.EaseOutBounce(0, 1, pct));
            yield return null;
        }

        yield return new WaitForSeconds(beatDuration * waitingToLeaveDurationFactor);

        // Show point amount
        bonusPointLabel.gameObject.SetActive(true);
        bonusPointLabel.text = "+" + points.ToString("#,##0");
        t = -Time.deltaTime;
        while (t < bonusPointFadeInDuration)
        {
            t += Time.deltaTime / waitingToLeaveDurationFactor;
            float pct = Mathf.Clamp01(t / bonusPointFadeInDuration);
            bonusPointLabel.alpha = pct;
            yield return null;
        }

        // The score call happens only after the points text has fully faded in.
        GameRoot.PlayerMain.SetScoreDirectly(points);
        
        yield return new WaitForSeconds(beatDuration * waitingToLeaveDurationFactor);

        if (hideNameWhenDone)
        {
            yield return new WaitForSeconds(beatDuration * waitingToLeaveDurationFactor);
            t = -Time.deltaTime;
            while (t < bonusPointFadeInDuration)
            {
                t += Time.deltaTime / waitingToLeaveDurationFactor;
                float pct = Mathf.Clamp01(t / bonusPointFadeInDuration);
                bonusNameLabel.alpha = 1.0f - pct;
                yield return null;
            }
            yield return new WaitForSeconds(beatDuration * waitingToLeaveDurationFactor);
        }
    }
    #endregion

    IEnumerator FullSpeed_Coroutine()
    {
        while (true)
        {
            // Escape counts as well as any touch or the left mouse button.
            bool trigger = Input.touchCount > 0 || Input.GetMouseButton(0) || Input.GetKey(KeyCode.Escape);
            // The loop ends on the first trigger whatever happens, so only one speed-up is
            // possible, and it applies only while the intro is still running.
            if (trigger && waitingToLeaveDurationFactor == 1.0f)
            {
                if (runningIntro)
                {
                    waitingToLeaveDurationFactor = 0.1f;
                }
                break;
            }
            yield return null;
        }
    }

    public void HideAll()
    {
        // Hides the label, the bonuses and the button's grandparent at once, without tweens.
        roundCompleteLabel.SetActive(false);
        bonusRoot.SetActive(false);
        nextRoundButton.transform.parent.parent.gameObject.SetActive(false);
    }

    public bool exiting { get; private set; }

    public void Exit()
    {
        Exit(true);
    }

    public void Exit(bool activateReverse)
    {
        // Repeated calls while an exit is running are ignored.
        if (!exiting)
        {
            StartCoroutine(Exit_Coroutine(activateReverse));
        }
    }

    IEnumerator Exit_Coroutine(bool activateReverse)
    {
        exiting = true;
        waitingToLeaveDurationFactor = 1.0f;
        if (activateReverse)
        {
            List<PennerTween> tweens = new List<PennerTween>(this.GetComponentsInChildren<PennerTween>());
            foreach(PennerTween tween in tweens)
            {   
                // Only tweens on active objects are reversed, but the wait below checks the whole
                // list.
                if (tween.gameObject.activeInHierarchy)
                {
                    tween.ActivateReverse();
                }
            }
            
            // hudScoreRoot's tween is reversed as well; the wait below covers only the tweens
            // found under this object.
            PennerTween pt = hudScoreRoot.GetComponent<PennerTween>();
            pt.ActivateReverse();

            bool anyActive = false;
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

        HideAll();
        // One frame passes after hiding before the sound and the player reset.
        yield return null;

        nextRoundSound.gameObject.SetActive(true);
        nextRoundSound.volume = GameRoot.DefaultFXVolume;
        // The pitch varies randomly between 0.9 and 1.1 on each exit.
        nextRoundSound.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        nextRoundSound.Play();

        GameRoot.PlayerMain.Reset(false);

        if (activateReverse)
        {
            // The win intro animation plays only on the tweened exit.
            GameRoot.PlayerMain.spriteAnimation.Play("WinIntro");
        }

        GameRoot.CreatureManager.StopCheering();
        // The state is popped last, after cheering stops, and exiting is cleared only after that.
        GameStateManager.PopGameState();
        exiting = false;
    }
}
