/*
 * Holds game-tuning values for the three play modes (Challenge, Insanity, Easy). Each accessor
 * picks the field for whichever mode GameStateManager reports active, and falls back to the
 * Challenge value when none is. Per-encounter difficulty comes from a lazily built dictionary over
 * encounterDifficulties, with a mode default for encounters that are not listed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorSheepTweakables : Tweakables {

    #region Member Variables

    public float scoreFactorEasyMode;
    public float scoreFactorChallengeMode;
    public float scoreFactorInsanityMode;

    public float postLoopSpeedIncreasePerRoundEasy;
    public float postLoopSpeedIncreasePerRoundChallenge;
    public float postLoopSpeedIncreasePerRoundInsanity;

    public AnimationCurve pointsPerRoundCurve;
    public int maxPointsPerRound;

    public float easyModePctDistanceSlowdownMin, easyModePctDistanceSlowdownMax;
    public float easyModePctDistanceSpeedFactor;
    public float easyModePromptDistancePct;

    public int loopEndRoundChallenge;
    public int loopEndRoundEasy;
    public int loopEndRoundInsanity;
    public AnimationCurve itemChanceMultiplierChallenge;
    public AnimationCurve itemChanceMultiplierInsanity;
    public float itemChanceMultiplierFlatEasy;

    public LoopedEncounterDifficulty defaultDifficultyChallenge;
    public LoopedEncounterDifficulty defaultDifficultyInsanity;
    public LoopedEncounterDifficulty defaultDifficultyEasy;
    public List<LoopedEncounterDifficulty> encounterDifficulties;
    /// <summary>
    /// Backing store for encounterToDifficultyMap; it stays null until the first read.
    /// </summary>
    private Dictionary<Encounter, LoopedEncounterDifficulty> mEncounterToDifficultyMap;

    #endregion //Member Variables

    #region Properties

    /// <summary>
    /// Built once on the first read and then cached, so entries added to encounterDifficulties
    /// afterwards are not seen. Null entries and entries without an encounter are skipped; when two
    /// entries share an encounter, the earlier one wins.
    /// </summary>
    public Dictionary<Encounter, LoopedEncounterDifficulty> encounterToDifficultyMap {
        get {
            if(mEncounterToDifficultyMap == null) {
                mEncounterToDifficultyMap = new Dictionary<Encounter, LoopedEncounterDifficulty>();

                foreach(LoopedEncounterDifficulty encounterDifficulty in encounterDifficulties) {
                    if(encounterDifficulty == null || encounterDifficulty.encounter == null)
                        continue;
                    
                    if(!mEncounterToDifficultyMap.ContainsKey(encounterDifficulty.encounter)) {
                        mEncounterToDifficultyMap.Add(encounterDifficulty.encounter, encounterDifficulty);
                    }
                }
            }

            return mEncounterToDifficultyMap;
        }
    }

    #endregion //Properties

    #region Member Functions

    public LoopedEncounterDifficulty GetDifficultyForEncounter(Encounter inEncounter) {
        // A null encounter skips the map and goes straight to the mode default.
        if(inEncounter != null && encounterToDifficultyMap.ContainsKey(inEncounter)) {
            return encounterToDifficultyMap[inEncounter];
        }

        // Modes are checked in the order Challenge, Insanity, Easy, so if more than one is active
        // the first one found wins.
        if(GameStateManager.IsActive(eGameStateType.Challenge))
            return defaultDifficultyChallenge;
        else if(GameStateManager.IsActive(eGameStateType.Insanity))
            return defaultDifficultyInsanity;
        else if(GameStateManager.IsActive(eGameStateType.Easy))
            return defaultDifficultyEasy;

        return defaultDifficultyChallenge;
    }

    public float GetItemChanceMultiplier(float normT) {
        // normT is clamped to 0..1 before the curves are sampled, so 1.4 samples the curve at 1.
        normT = Mathf.Clamp01(normT);

        // Easy ignores normT and uses one flat multiplier; the other modes read their own curve.
        if(GameStateManager.IsActive(eGameStateType.Challenge))
            return itemChanceMultiplierChallenge.Evaluate(normT);
        else if(GameStateManager.IsActive(eGameStateType.Insanity))
            return itemChanceMultiplierInsanity.Evaluate(normT);
        else if(GameStateManager.IsActive(eGameStateType.Easy))
            return itemChanceMultiplierFlatEasy;

        return itemChanceMultiplierChallenge.Evaluate(normT);
    }

    public float GetPostLoopSpeedIncreasePerRound() {
        if(GameStateManager.IsActive(eGameStateType.Challenge))
            return postLoopSpeedIncreasePerRoundChallenge;
        else if(GameStateManager.IsActive(eGameStateType.Insanity))
            return postLoopSpeedIncreasePerRoundInsanity;
        else if(GameStateManager.IsActive(eGameStateType.Easy))
            return postLoopSpeedIncreasePerRoundEasy;

        return postLoopSpeedIncreasePerRoundChallenge;
    }

    #endregion //Member Functions

    #region Singleton

    /// <summary>
    /// Hides the base Instance and returns null when the base instance is not a
    /// ColorSheepTweakables.
    /// </summary>
    public static new ColorSheepTweakables Instance {
        get {
            return Tweakables.Instance as ColorSheepTweakables;
        }
    }

    #endregion //Singleton
}
