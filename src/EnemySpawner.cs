/*
 * Runs a Unity wave spawner for a colour-matching wolf game. StartUp resets state and starts a
 * coroutine that steps through ramp encounters, then repeats a loop encounter list forever. Before
 * each round it spawns dummy wolves for colours not yet learned and waits for them to die. It then
 * drives the encounter's waves, which create enemies whose speed and spawn interval are scaled by
 * play time and player skill. DamageAll and KillEnemy remove enemies, report kills to the player
 * and, after enough non-item kills, drop items drawn from a shuffle bag. The enemy lists are
 * shared by all of these and are pruned of destroyed objects each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class EnemySpawner : MonoBehaviour
{
  /// <summary>
  /// In debug builds, ShutDown starts the ramp at this index instead of 0.
  /// </summary>
  public int debugStartRoundNumber;
  public bool debugAlwaysDropItems;
  private bool cheatSkip;

  public GameObject enemyPrefab;
  public GameObject enemyDummyPrefab;
  public GameObject magicWandPrefab;
  public GameObject shieldPrefab;
  public GameObject pocketwatchPrefab;
  public GameObject entanglingPrefab;
  public GameObject gustOfWindPrefab;
  public GameObject rainbowBeamPrefab;
  public GameObject lightningPrefab;

  /// <summary>
  /// Dummies stay listed until destroyed. Update prunes them, and the round loop waits on this
  /// count reaching zero.
  /// </summary>
  private List<Dummy> dummyEnemies = new List<Dummy>(4);
  /// <summary>
  /// Every created enemy, dead or alive, stays here until its GameObject is destroyed.
  /// ActiveEnemyCount and end-of-wave waiting depend on this.
  /// </summary>
  private List<Enemy> spawnedEnemies = new List<Enemy>(8);
  /// <summary>
  /// Only enemies not yet killed. KillEnemy removes them, so an enemy can be absent here but still
  /// present in spawnedEnemies.
  /// </summary>
  private List<Enemy> livingEnemies = new List<Enemy>(8);
  public IList<Enemy> living { get { return livingEnemies.AsReadOnly(); } }

  /// <summary>
  /// Copied into each new enemy by CreateEnemy, so a change through ChangeTimeScaleForEnemies also
  /// reaches later spawns.
  /// </summary>
  public float timeScale { get; private set; }
  public ItemType debugTestItem = ItemType.None;
  private bool spawnDebugItem = true;
  public float itemLandXMin = 200f;
  public float itemLandXMax = 600f;
  public float itemLandY = -151f;
  public float itemApexY = 200f;
  public float baseItemChance;
  public int maxItemsPerRound;
  public int minKillToSpawnItem = 10;
  public int maxKillToSpawnItem = 20;
  public float maxDeathWait = .2f;

  public float loopDifficultyIncrement = .3f;

  public float maxSkillSpawnPct = .7f;
  public float maxSkillSpeedPct = .4f;

  public int loopMaxExtraSuperWolves = 4;
  public int loopMaxExtraJumpingWolves = 6;
  public int loopExtraSuperWolvesPerLoop = 1;
  public int loopExtraJumpingWolvesPerLoop = 1;

  public Encounter currentEncounter { get; private set; }
  public Encounter.Wave currentWave { get; private set; }

  public AnimationCurve levelProgressToItemSpawnScale;

  public List<ItemType> itemsInShuffleBag;
  public List<ItemType> itemsInShuffleBagEasy;

  private ShuffleBag<ItemType> itemShuffleBag;

  public List<Encounter> challengeRampEncounters;
  public List<Encounter> challengeLoopEncounters;

  public List<Encounter> insanityRampEncounters;
  public List<Encounter> insanityLoopEncounters;

  public List<Encounter> easyRampEncounters;
  public List<Encounter> easyLoopEncounters;

  [HideInInspector]
  public List<int> dummyWolfColorIndices;
  [HideInInspector]
  public List<int> dontTeachWolfColorIndices;
  /// <summary>
  /// Colour indices already taught. ShutDown seeds this with dummyWolfColorIndices and
  /// dontTeachWolfColorIndices, so those colours never get dummy wolves.
  /// </summary>
  List<int> learnedColorIndices = new List<int>();

  /// <summary>
  /// Ramp list chosen by SetEncounterLoops. The encounter coroutine reads its Count, so it must be
  /// set before StartUp.
  /// </summary>
  private List<Encounter> selectedEncounters;
  
  /// <summary>
  /// Held in a field so that KillAllEnemies can null it, which stops the round loop from stepping
  /// the current wave any further.
  /// </summary>
  private IEnumerator waveCoroutine;
  private Transform itemsRoot;

  private bool isInLoop;
  private bool completedLoop;

  /// <summary>
  /// One-based round shown in notifications. It keeps counting across ramp and loop, while
  /// _roundNumber resets to 0 at each list change.
  /// </summary>
  private int _displayedRoundNumber = 1;
  public int roundNumber { get { return _displayedRoundNumber; } }

  public int ActiveDummiesCount { get { return dummyEnemies.Count; } }
  public int ActiveEnemyCount { get { return spawnedEnemies.Count; } }

  private int _roundNumber;
  /// <summary>
  /// Counts loop rounds played after the loop list has been completed once. It feeds the extra
  /// speed in GetPlayTimeSpeedFactor.
  /// </summary>
  private int roundsPastEndOfLoop;

  /// <summary>
  /// Incremented once per finished round from the loop list and stays 0 during the ramp. Loop
  /// extras and GetPlayTimeNormT scale with it.
  /// </summary>
  private int loopingRoundNumber;

  public int roundCount
  {
    get
    {
      // Inside the loop this reports 1, otherwise the ramp length for the last game type played.
      return isInLoop ? 1 : roundsInRamp;
    }
  }

  public int roundsInRamp
  {
    get
    {
      // Unlisted game types fall through to the Challenge ramp.
      switch (GameRoot.LastGameTypePlayed)
      {
        case eGameStateType.Insanity:
          return insanityRampEncounters.Count;
        case eGameStateType.Easy:
          return easyRampEncounters.Count;
        default:
        case eGameStateType.Challenge:
          return challengeRampEncounters.Count;
      }
    }
  }

  private int itemsSpawnedThisRound;
  private int killsThisEncounter;
  private int nonItemKillsSinceLastItem;
  /// <summary>
  /// Base kill threshold for an item drop. KillEnemy scales it before comparing against
  /// nonItemKillsSinceLastItem.
  /// </summary>
  private int killsToTriggerItemSpawn;

  /// <summary>
  /// Reset by SpawnItem, so it counts spawns since the last item drop rather than since the
  /// encounter began.
  /// </summary>
  private int spawnedEnemyCount;
  private float deltaTimeToNextSpawn;
  /// <summary>
  /// Divides spawn waits, so 0.5 doubles the time between spawns. 1 means no item effect.
  /// </summary>
  private float itemSpeedAndSpawnFactor;

  public int LoopingRoundNumber { get { return loopingRoundNumber; } }
  public bool IsLooping { get { return isInLoop; } }

  List<ItemBase> allItems = new List<ItemBase>();

  private ColorSheepTweakables tweaks;
  /// <summary>
  /// Cleared by SpawnItem and reset in LateUpdate, so the KillEnemy path drops at most one item per
  /// frame even when a beam kills several enemies.
  /// </summary>
  private bool canSpawnItemThisFrame = true;

  void Awake()
  {
    itemsRoot = new GameObject("Items").transform;
    timeScale = itemSpeedAndSpawnFactor = 1;
    itemsRoot.parent = transform;

    // Random.Range with ints excludes the upper bound, so the +1 makes it inclusive. With the
    // defaults the threshold is 10 to 20.
    killsToTriggerItemSpawn = UnityEngine.Random.Range(minKillToSpawnItem, (maxKillToSpawnItem + 1));
    tweaks = ColorSheepTweakables.Instance;
    itemShuffleBag = new ShuffleBag<ItemType>();
  }

  /// <summary>
  /// Static, so it is shared by every spawner and used by the static nudge helpers.
  /// </summary>
  public static float maxOffsetY = 35;

  public void DamageAll(Beam beam)
  {
    // True only when at least one enemy is alive and none of the living enemies is a Dummy.
    bool allWerePreviousWolves = livingEnemies.Count > 0 &&
        livingEnemies.Where(e => e is Dummy).Count() == 0;

    bool allDidHit = false;
    List<Enemy> toKill = new List<Enemy>(2);
    for (int i = 0; i < livingEnemies.Count; i++)
    {
      // Offscreen enemies and jumpers cannot be hit by the beam.
      if (livingEnemies[i].IsOffscreen() || livingEnemies[i].IsJumper)
        continue;
      // A hit needs a full colour match unless the beam is in always-kill mode. Any hit marks
      // allDidHit even if nothing dies.
      if (beam.alwaysKillMode || Enemy.GetColorMatchPercent(beam.color, livingEnemies[i].SpriteColor) >= 1)
      {
        allDidHit = true;
        // An enemy with stacked colours loses its top colour instead of dying. Only enemies on
        // their last colour are killed.
        if (!livingEnemies[i].HasNextColor())
          toKill.Add(livingEnemies[i]);
        else
          livingEnemies[i].ShootOffTopColor();
      }
    }
    // Orders the victims by truncated world x, left to right, so their staggered death waits
    // ripple across the screen.
    toKill.Sort((x, y) => (int)x.transform.position.x - (int)y.transform.position.x);
    for (int i = 0; i < toKill.Count; i++)
    {
      Enemy toKillNow = toKill[i];

      // Spreads deaths over at most maxDeathWait. With 0.2 and three kills: 0.2 times min(1, 0.6)
      // is 0.12, divided by 2, giving waits of 0, 0.06 and 0.12. A single kill gets 0.
      toKillNow.SetDeathWait(maxDeathWait * Mathf.Min(1, .2f * toKill.Count) * i / Mathf.Max(1, toKill.Count - 1));
      KillEnemy(toKillNow, toKill.Count, Enemy.eDeathType.Normal);
    }

    // Reports the whole volley to the beam's owner even when the kill list is empty.
    beam.ownerPlayer.RecordBeam(toKill, allWerePreviousWolves, allDidHit);
    if (toKill.Count() >= 2)
      GameRoot.CreatureManager.Excited();
  }

  public void KillEnemy(Enemy e, int killedEnemiesCount, Enemy.eDeathType byDeathType)
  {
    // Ignores null and already-killed enemies, so repeated kills of the same enemy do not double
    // count.
    if (e == null || !livingEnemies.Contains(e))
      return;
    e.Kill(byDeathType);
    livingEnemies.Remove(e);
    killsThisEncounter++;
    // Only kills made without an active item count toward the next drop.
    if (GameRoot.PlayerMain.activeItem == null)
      nonItemKillsSinceLastItem++;

    if (!(e is Dummy))
    {
      float t = 1;
      // Progress through the encounter. For example, 12 spawns since the last drop in a 40-enemy
      // encounter gives t = 0.3. Without an encounter t stays 1.
      if (currentEncounter != null)
        t = spawnedEnemyCount / (float)currentEncounter.GetEnemyCount();
      // The base threshold is scaled by the progress curve and the play-time multiplier, then
      // truncated. For example, 15 times 0.5 times 1.2 gives 9 kills.
      int realKillsToTriggerItemSpawn = (int)(killsToTriggerItemSpawn * levelProgressToItemSpawnScale.Evaluate(t) * tweaks.GetItemChanceMultiplier(GetPlayTimeNormT()));

      bool forceItem = false;

      // A drop also needs the enemy mostly on screen and more than 4 enemies still to come. For
      // example, 30 total minus 20 killed minus 3 in this volley leaves 7, so a drop is allowed.
      if (forceItem || 
        (canSpawnItemThisFrame &&
        GameRoot.PlayerMain.activeItem == null &&
          e.IsMostlyOnScreen() &&
          (nonItemKillsSinceLastItem >= realKillsToTriggerItemSpawn &&
          currentEncounter.GetEnemyCount() - killsThisEncounter - killedEnemiesCount > 4)))
      {
        SpawnItem(e);
      }
    }

    // Reported for every kill, including dummies, after any item spawn.
    GameRoot.PlayerMain.RecordKill(e, killedEnemiesCount);
  }

  public void KillEnemies(IEnumerable<Enemy> enemies, Enemy.eDeathType deathType = Enemy.eDeathType.Normal)
  {
    // Every kill reports the full group size. The enumerable is counted again on each pass.
    foreach (var e in enemies)
      KillEnemy(e, enemies.Count(), deathType);
  }

  public ItemBase SpawnItem(Enemy deadEnemy)
  {
    return SpawnItem(ItemType.None, deadEnemy);
  }

  public ItemBase SpawnItem(ItemType type, Enemy deadEnemy)
  {
    ItemType nextItem = type;

    // Draws from the bag until it gets a real item, redrawing a Shield while the player is already
    // shielded. A caller-given type skips the bag.
    while (nextItem == ItemType.None)
    {
      nextItem = itemShuffleBag.Next();
      if (nextItem == ItemType.Shield && GameRoot.PlayerMain.IsShielded)
        nextItem = ItemType.None;
    }

    GameObject newItem = null;
    switch (nextItem)
    {
      case ItemType.MagicWand:
        newItem = Instantiate(magicWandPrefab) as GameObject;
        break;
      case ItemType.Shield:
        newItem = Instantiate(shieldPrefab) as GameObject;
        break;
      case ItemType.Pocketwatch:
        newItem = Instantiate(pocketwatchPrefab) as GameObject;
        break;
      case ItemType.Entangling:
        newItem = Instantiate(entanglingPrefab) as GameObject;
        break;
      case ItemType.GustOfWind:
        newItem = Instantiate(gustOfWindPrefab) as GameObject;
        break;
      case ItemType.RainbowBeam:
        newItem = Instantiate(rainbowBeamPrefab) as GameObject;
        break;
      case ItemType.Lightning:
        newItem = Instantiate(lightningPrefab) as GameObject;
        break;
      // An item type with no prefab falls here, and the method then returns null without touching
      // any counters.
      default:
        newItem = null;
        break;
    }

    if (newItem != null)
    {
      newItem.transform.parent = itemsRoot;
      newItem.name = Utilities.RemoveCloneSuffix(newItem.name);
      ItemBase itemBase = newItem.GetComponentInChildren<ItemBase>();
      // Items pop out of the dead enemy, or out of the spawner itself when no enemy is given.
      Vector3 spawnPos = deadEnemy != null ? deadEnemy.transform.position : transform.position;

      // The item arcs from spawnPos through apex height itemApexY to a random x between
      // itemLandXMin and itemLandXMax at itemLandY.
      itemBase.Initialize(
        spawnPos,
        new Vector3(UnityEngine.Random.Range(itemLandXMin, itemLandXMax), itemLandY, Utilities.GetZ(transform)),
        itemApexY);
      allItems.Add(itemBase);
      itemsSpawnedThisRound++;
      // All drop counters restart and a new 10-to-20-style threshold is drawn, so drops are spaced
      // by fresh kills and spawns.
      nonItemKillsSinceLastItem = 0;
      spawnedEnemyCount = 0;
      killsToTriggerItemSpawn = UnityEngine.Random.Range(minKillToSpawnItem, (maxKillToSpawnItem + 1));
      canSpawnItemThisFrame = false;
      GameRoot.CreatureManager.ItemDropped();

      return itemBase;
    }

    return null;
  }


  public void SetEncounterLoops(EncounterSet encounterSet)
  {
    // Any other set value leaves the previous selection unchanged.
    switch (encounterSet)
    {
      case EncounterSet.Ramp:
        selectedEncounters = challengeRampEncounters;
        break;
      case EncounterSet.Insanity:
        selectedEncounters = insanityRampEncounters;
        break;
      case EncounterSet.Easy:
        selectedEncounters = easyRampEncounters;
        break;
    }
  }

  void Update()
  {
    // Destroyed Unity objects compare equal to null, so this removes enemies whose GameObjects are
    // gone.
    spawnedEnemies.RemoveAll(x => x == null);
    dummyEnemies.RemoveAll(x => x == null);
  }

  void LateUpdate()
  {
    canSpawnItemThisFrame = true;
  }

  IEnumerator SpawnEncounters_Coroutine()
  {
    // Waits until the HUD exists and is active, since rounds show HUD notifications.
    while (!GameRoot.HUD || !GameRoot.HUD.gameObject.activeInHierarchy)
      yield return null;

    List<Encounter> activeEncounters = selectedEncounters;

    // Easy mode draws items from its own list. The bag is rebuilt at every StartUp.
    itemShuffleBag = GameStateManager.IsActive(eGameStateType.Easy) ?
      new ShuffleBag<ItemType>(itemsInShuffleBagEasy) :
      new ShuffleBag<ItemType>(itemsInShuffleBag);


    while (true)
    {
      List<Encounter> loopEncounters = null;

      // Picked on each pass of the outer loop from the active game state. With none of the three
      // active it stays null.
      if (GameStateManager.IsActive(eGameStateType.Challenge))
        loopEncounters = challengeLoopEncounters;
      else if (GameStateManager.IsActive(eGameStateType.Insanity))
        loopEncounters = insanityLoopEncounters;
      else if (GameStateManager.IsActive(eGameStateType.Easy))
        loopEncounters = easyLoopEncounters;

      // Plays every encounter in the current list, ramp first. The outer loop then moves on to the
      // loop list.
      while (_roundNumber < activeEncounters.Count)
      {
        List<int> colors = activeEncounters[_roundNumber].GetColorList();
        // Only colours not yet learned get dummy wolves.
        colors.RemoveAll(x => learnedColorIndices.Contains(x));

        // Records the learned set before this round's new colours are added.
        GameRoot.RecordLearnedColors(learnedColorIndices);

        while (!GameRoot.IsRealGameFocused())
          yield return null;

        // Since Insanity is just random colors you don't gain any value from the dummy enemies.
        if (!GameStateManager.IsActive(eGameStateType.Insanity))
        {
          // Spreads the dummies vertically by their index fraction. For example, with 3 colours
          // the offsets are 0, 1/3 and 2/3.
          for (int i = 0; i < colors.Count; i++)
            SpawnDummyWolf(i / (float)colors.Count, GameRoot.ColorMapping.colorPairs[colors[i]].input);

          // The round does not start until the player has shot every dummy.
          while (ActiveDummiesCount > 0)
            yield return null;
        }

        for (int i = 0; i < colors.Count; i++)
          learnedColorIndices.Add(colors[i]);

        GameRoot.PlayerMain.RecordCompletedRound(_displayedRoundNumber - 1);
        GameRoot.PlayerMain.RefreshMultiplier();

        while (GameRoot.BackgroundManager.isSwitching)
          yield return null;

        GameRoot.HUD.ShowNotification("ROUND " + _displayedRoundNumber);

        currentEncounter = activeEncounters[_roundNumber];

        waveCoroutine = SpawnWaves_Coroutine(activeEncounters[_roundNumber], true);
        // Steps the wave coroutine by hand and forwards its yields, so nulling waveCoroutine ends
        // the round's waves at once.
        while (waveCoroutine != null && waveCoroutine.MoveNext())
          yield return waveCoroutine.Current;

        _roundNumber++;
        _displayedRoundNumber++;
        killsThisEncounter = 0;
        nonItemKillsSinceLastItem = 0;
        killsToTriggerItemSpawn = UnityEngine.Random.Range(minKillToSpawnItem, (maxKillToSpawnItem + 1));
        itemsSpawnedThisRound = 0;

        // Every round but the last of a list is followed by a NextRound and background-switch
        // state. After the last one this happens only if the real game is still active.
        if (GameRoot.IsRealGameActive() || _roundNumber < activeEncounters.Count)
        {
          CleanUpItems();
          // If we are not done with the current round of encounters or the game is still active
          // then we push a NextRound game state onto the stack and wait for it to finish so we
          // can proceed to the next round.
          GameStateManager.PushGameStateList(new List<GameStateBase>
          {
            GameStateManager.Instance.gameObject.AddComponent<GameStateNextRound>(),
            GameStateManager.Instance.gameObject.AddComponent<GameStateSwitchBackgrounds>()
          });
          // Holds here while the pushed NextRound state has focus.
          while (GameStateManager.GetFocusedGameStateType() == eGameStateType.NextRound)
            yield return null;
        }

        // Only rounds from the loop list advance loopingRoundNumber. roundsPastEndOfLoop starts
        // counting on the second full pass.
        if (activeEncounters == loopEncounters)
        {
          loopingRoundNumber++;
          if (completedLoop)
            roundsPastEndOfLoop++;
        }
      }

      _roundNumber = 0;
      // After the ramp the coroutine switches to the loop list once. Later passes replay that list
      // and mark the loop completed.
      if (activeEncounters != loopEncounters)
      {
        isInLoop = true;
        activeEncounters = loopEncounters;
      }
      else
        completedLoop = true;
    }
  }

  private IEnumerator SpawnWaves_Coroutine(Encounter encounter, bool allowQuickSpawn)
  {
    Enemy e = null;

    // cheatSkip aborts the remaining waves and enemies. It is cleared once the waves end.
    for (int waveIdx = 0; !cheatSkip && waveIdx < encounter.waves.Count; waveIdx++)
    {
      Encounter.Wave wave = encounter.waves[waveIdx];
      currentWave = wave;

      switch (wave.type)
      {
        case Encounter.WaveType.Fixed:
          wave.fixedData.FixupColorPairReferences();

          for (int enemyIdx = 0; !cheatSkip && enemyIdx < wave.fixedData.enemies.Count; enemyIdx++)
          {
            Encounter.FixedEnemy fixedEnemy = wave.fixedData.enemies[enemyIdx];

            var baseTimeSinceLevelLoad = Time.timeSinceLevelLoad;
            // The wait before each fixed enemy is its relative time, divided by the play-time
            // factor and multiplied by the skill factor. Higher values of either shorten it in
            // Challenge.
            deltaTimeToNextSpawn = fixedEnemy.relativeTime / GetPlayTimeSpawnFactor() * GetPlayerSkillSpawnFactor();

            while (Time.timeSinceLevelLoad < (baseTimeSinceLevelLoad + (deltaTimeToNextSpawn / itemSpeedAndSpawnFactor)))
            {
              // When the screen is empty, any enemy after the first spawns at once instead of
              // waiting.
              if (allowQuickSpawn && livingEnemies.Count <= 0 && enemyIdx > 0)
                break;

              yield return new WaitForEndOfFrame();
            }

            {
              e = CreateEnemy();
              if (fixedEnemy.megaWolf)
              {
                e.isMegaWolf = true;
                e.spriteAnimation.timeScale = .66f;
                // Spawning a mega wolf strips the player's items and shield.
                GameRoot.PlayerMain.ClearInventory();
                GameRoot.PlayerMain.IsShielded = false;

                // A mega wolf gets every colour pair, ordered by the tutorial discovery list. The
                // first becomes its true colour and each of the rest is stacked as an extra
                // colour.
                var colorPairs = GameRoot.ColorMapping.colorPairs.ToList();
                colorPairs.Sort(
                  (x,y) => GameRoot.colorDiscoveryTutorial.IndexOf(x.name).CompareTo(
                    GameRoot.colorDiscoveryTutorial.IndexOf(y.name)));

                int colorsToAdd = 2;
                while (colorPairs.Count > 0)
                {
                  var cp = colorPairs[0];
                  if (colorsToAdd == 2)
                    e.TrueColor = cp.input;
                  else
                    e.AddExtraColor(cp.input);

                  colorPairs.Remove(cp);
                  colorsToAdd -= 1;
                }
              }
              else if (fixedEnemy.randomColor)
              {
                // Uses a random unlocked pair, or red when none is returned.
                ColorMap.ColorPair cp = GameRoot.GetRandomUnlockedColorPair();
                if (cp != null)
                  e.TrueColor = cp.input;
                else
                  e.TrueColor = Color.red;
              }
              else
              {
                e.TrueColor = fixedEnemy.colorPair.input;
                if (fixedEnemy.extraColorPairs != null)
                {
                  for (int ecp = 0; ecp < fixedEnemy.extraColorPairs.Count; ecp++)
                    e.AddExtraColor(ColorMap.Instance.GetColorPairAtIndex(fixedEnemy.extraColorPairs[ecp]).input);
                }
              }

              // Min and max speed are set equal, so fixed enemies move at a constant speed.
              e.maxSpeed = e.minSpeed = (wave.baseSpeed + fixedEnemy.relativeSpeed) * GetPlayTimeSpeedFactor() * GetPlayerSkillSpeedFactor();
              e.PlaySoundForSpawn(fixedEnemy.jumpIn, false);
              e.BeginMove(fixedEnemy.jumpIn);
            }
          }
          break;

        case Encounter.WaveType.Randomized:
          // Loop rounds add extra jumpers, (loopingRoundNumber - 1) times the per-loop step,
          // clamped to the maximum. For example, round 3 at 1 per loop adds 2, while rounds 0 and
          // 1 add none.
          int jumpingWolvesToSpawn = UnityEngine.Random.Range(wave.randomizedData.jumpingWolvesMin, wave.randomizedData.jumpingWolvesMax + 1) + Mathf.Clamp((loopingRoundNumber - 1) * loopExtraJumpingWolvesPerLoop, 0, loopMaxExtraJumpingWolves);
          int superWolvesToSpawn = UnityEngine.Random.Range(wave.randomizedData.superWolfMin, wave.randomizedData.superWolfMax + 1) + Mathf.Clamp((loopingRoundNumber - 1) * loopExtraSuperWolvesPerLoop, 0, loopMaxExtraSuperWolves);

          for (int enemyIdx = 0; !cheatSkip && enemyIdx < wave.randomizedData.spawnCount; enemyIdx++)
          {
            {
              e = CreateEnemy();
              float speedOffset = UnityEngine.Random.Range(wave.randomizedData.speedOffsetMin, wave.randomizedData.speedOffsetMax);
              e.maxSpeed = e.minSpeed = (wave.baseSpeed + speedOffset) * GetPlayTimeSpeedFactor() * GetPlayerSkillSpeedFactor();
              e.TrueColor = wave.randomizedData.PickTrueColor();

              int enemiesLeftToSpawn = wave.randomizedData.spawnCount - enemyIdx;
              // The super wolves left are spread over the enemies left. For example, 2 left among
              // 10 gives a 0.2 chance, and when as many remain as enemies the chance reaches 1.
              float chanceOfSuperWolf = superWolvesToSpawn / (float)enemiesLeftToSpawn;
              if (UnityEngine.Random.value <= chanceOfSuperWolf && chanceOfSuperWolf > 0)
              {
                superWolvesToSpawn -= 1;

                int extraColors = UnityEngine.Random.Range(wave.randomizedData.superWolfColorsMin, wave.randomizedData.superWolfColorsMax + 1);
                if (wave.randomizedData.increaseSuperColorCountOnLoop && loopingRoundNumber > 0)
                  extraColors += 1;

                for (int color = 0; color < extraColors; color++)
                {
                  int giveUp = 0;
                  Color extraColor;
                  do
                    extraColor = wave.randomizedData.PickTrueColor();
                  while (giveUp++ < 20 && extraColor == e.TrueColor);
                  e.AddExtraColor(extraColor);
                }
              }

              bool jumpIn = false;
              // Jump chance is computed over enemies that are not reserved as super wolves. For
              // example, 3 jumpers, 10 left and 2 supers gives 3/8. Zero slots give infinity or
              // NaN, and the checks below treat these as sure or no.
              float chanceOfJumpingWolf = jumpingWolvesToSpawn / (float)(Mathf.Max(enemiesLeftToSpawn - superWolvesToSpawn, 0));
              bool chosenToJump = UnityEngine.Random.value <= chanceOfJumpingWolf && chanceOfJumpingWolf > 0;

              // Highly skilled players also get a 30% chance of a jump on each spawn.
              if (GameRoot.PlayerMain.SkillFactor > 0.8f &&
                UnityEngine.Random.value < 0.3f)
              {
                 chosenToJump = true;
              }

              // Only single-colour enemies may jump in, and the jumper budget shrinks only when
              // one actually does.
              if (!e.HasNextColor() && chosenToJump)
              {
                jumpingWolvesToSpawn -= 1;
                jumpIn = true;
              }

              e.PlaySoundForSpawn(jumpIn, true);
              e.BeginMove(jumpIn);

              // Randomized waves wait after each spawn, while fixed waves wait before it.
              var baseTimeSinceLevelLoad = Time.timeSinceLevelLoad;
              deltaTimeToNextSpawn = wave.randomizedData.spawnFrequency / GetPlayTimeSpawnFactor() * GetPlayerSkillSpawnFactor();
              while (Time.timeSinceLevelLoad < (baseTimeSinceLevelLoad + (deltaTimeToNextSpawn / itemSpeedAndSpawnFactor)))
              {
                // Start spawning faster as more wolves are killed, to prevent players from running out of wolves.
                // For a spawn time of 0.8 seconds, using 2f will decrease it to 0.4 if there are no wolves alive, and ~0.6 with max wolves.
                float fasterTime = Mathf.Max(0f, Mathf.Min(3, roundNumber) - livingEnemies.Count) * 2f * Time.deltaTime;
                deltaTimeToNextSpawn -= fasterTime;

                // An empty screen skips the rest of the wait.
                if (allowQuickSpawn && livingEnemies.Count <= 0)
                  break;
                yield return new WaitForEndOfFrame();
              }
            }
          }
          break;
      }
    }
    // Clears the wave for observers and resets the skip flag for the next encounter.
    currentWave = null;
    cheatSkip = false;

    // The round ends only after every spawned enemy has been destroyed and pruned by Update and
    // the player's beam is off.
    while (ActiveEnemyCount > 0 || GameRoot.PlayerMain.beam.isEnabled)
      yield return null;
  }

  public static Vector3 GetNudgeFactor()
  {
    return GetNudgeFactor(UnityEngine.Random.Range(-maxOffsetY, maxOffsetY));
  }

  public static Vector3 GetNudgeFactor(float minY1, float maxY1)
  {
    var offsetY = UnityEngine.Random.Range(minY1, maxY1);
    return GetNudgeFactor(offsetY);
  }

  public static Vector3 GetNudgeFactorExcludeRangeCenter(float minY1, float maxY1, float minY2, float maxY2)
  {
    // Picks either side at random. The first range is negated, giving a negative offset, and the
    // second is used as given.
    var offsetY = Utilities.RandomBool() ?
        UnityEngine.Random.Range(-minY1, -maxY1) :
        UnityEngine.Random.Range(minY2, maxY2);
    return GetNudgeFactor(offsetY);
  }

  /// <summary>
  /// Turns a vertical offset into a nudge whose z tracks the offset. With maxOffsetY 35, an offset
  /// of 35 gives z 5 and -17.5 gives z -2.5.
  /// </summary>
  public static Vector3 GetNudgeFactor(float offsetY)
  {
    Vector3 spawnNudge = Vector3.zero;
    {
      // Guards the division. A zero maxOffsetY gives no nudge at all.
      if (Mathf.Abs(maxOffsetY) > 0)
      {
        float t = offsetY / Mathf.Abs(maxOffsetY);
        spawnNudge = new Vector3(
            0,
            offsetY,
            t * 5
        );
      }
    }
    return spawnNudge;
  }

  private Enemy CreateEnemy()
  {
    return CreateEnemy(enemyPrefab, transform.position + GetNudgeFactor());
  }

  /// <summary>
  /// Every enemy, dummy or not, is parented to the spawner, inherits the current time scale and
  /// enters both lists here.
  /// </summary>
  private Enemy CreateEnemy(GameObject fromPrefab, Vector3 position)
  {
    GameObject newEnemy = Instantiate(fromPrefab, position, Quaternion.identity) as GameObject;
    newEnemy.transform.parent = transform;
    newEnemy.name = Utilities.RemoveCloneSuffix(newEnemy.name);
    var enemy = newEnemy.GetComponent<Enemy>();
    enemy.SetTarget(GameRoot.PlayerMain);
    enemy.timeScale = timeScale;
    spawnedEnemies.Add(enemy);
    livingEnemies.Add(enemy);
    // Dummies count too, which affects item-drop progress in KillEnemy.
    spawnedEnemyCount++;

    return enemy;
  }

  public IEnumerator SpawnDummyWolfEnumerator(int groupSize)
  {
    return SpawnDummyWolfEnumerator(groupSize, dummyWolfColorIndices);
  }
  
  public IEnumerator SpawnDummyWolfEnumerator(int groupSize, List<int> wolfColorIndices)
  {
    // Yields each Dummy in turn, cycling the vertical fraction by group. For example, a group size
    // of 3 gives 0, 1/3, 2/3, 0 and so on.
    for (int i = 0; i < wolfColorIndices.Count; i++)
      yield return SpawnDummyWolf((i % groupSize) / (float)groupSize, GameRoot.ColorMapping.colorPairs[wolfColorIndices[i]].input);
  }

  public Dummy SpawnDummyWolf(float pctOffset, Color trueColor)
  {
    // Height comes from 90% of the fraction plus up to 3% jitter, mapped over -maxOffsetY to
    // maxOffsetY. For example, 0.5 maps to about -3.5.
    Vector3 pos = transform.position + GetNudgeFactor(Mathf.Lerp(-maxOffsetY, maxOffsetY, pctOffset * .9f + UnityEngine.Random.Range(-.03f, .03f)));
    // Dummies stand between player and spawner, from 26% to 61% of the way as the fraction rises,
    // plus jitter.
    pos.x = Mathf.Lerp(GameRoot.PlayerMain.transform.position.x, transform.position.x, .26f + .35f * pctOffset + UnityEngine.Random.Range(-.03f, .03f));

    // The cast assumes the dummy prefab carries a Dummy component.
    var dummy = CreateEnemy(enemyDummyPrefab, pos) as Dummy;
    dummy.TrueColor = trueColor;
    dummyEnemies.Add(dummy);
    return dummy;
  }

  public Enemy GetClosestEnemy()
  {
    Vector3 playerPos = GameRoot.PlayerMain.transform.position;
    float minDist = float.MaxValue;
    Enemy closest = null;
    foreach (var e in spawnedEnemies)
    {
      if (e == null)
        continue;

      if (e.isDead)
        continue;

      // Distance is horizontal world distance only, ignoring height.
      float thisDist = Mathf.Abs(e.transform.position.x - playerPos.x);
      if (thisDist < minDist)
      {
        minDist = thisDist;
        closest = e;
      }
    }

    return closest;
  }

  public bool IsAnyEnemyCloserThan(float distance)
  {
    // distance is a fraction of the screen width to the right of the player. For example, a player
    // at x 200 on a 1000-wide screen gives 800. An enemy at 600 is then 400/800 = 0.5 away.
    Vector3 playerScreenPos = GameRoot.CameraMain.WorldToScreenPoint(GameRoot.PlayerMain.transform.position);
    for (int i = 0; i < livingEnemies.Count; i++)
    {
      Enemy e = livingEnemies[i];
      if (e == null)
        continue;
      Vector3 enemyScreenPos = GameRoot.CameraMain.WorldToScreenPoint(e.transform.position);
      float screenDist = Mathf.Abs(playerScreenPos.x - enemyScreenPos.x);
      float maxScreenDist = Screen.width - playerScreenPos.x;
      float pctDist = screenDist / maxScreenDist;
      if (pctDist <= distance)
        return true;
    }
    return false;
  }

  public void ShutDown()
  {
    // Resets round state for a fresh run. Debug builds may begin partway through the ramp.
    if (Debug.isDebugBuild)
      _roundNumber = debugStartRoundNumber;
    else
      _roundNumber = 0;

    isInLoop = false;
    completedLoop = false;
    _displayedRoundNumber = 1;
    loopingRoundNumber = 0;
    roundsPastEndOfLoop = 0;
    CleanUpItems();
    KillAllEnemies();
    // Stops the encounter and wave coroutines along with any other coroutine on this spawner.
    StopAllCoroutines();

    learnedColorIndices.Clear();
    learnedColorIndices.AddRange(dummyWolfColorIndices);
    learnedColorIndices.AddRange(dontTeachWolfColorIndices);
  }

  public void KillAllEnemies()
  {
    waveCoroutine = null;

    foreach (Enemy e in spawnedEnemies)
      Destroy(e.gameObject);
    spawnedEnemies.Clear();
    foreach (var e in livingEnemies)
    {
      if (e != null)
        Destroy(e.gameObject);
    }

    livingEnemies.Clear();
    dummyEnemies.Clear();
  }

  public void StartUp()
  {
    ShutDown();
    // Spawn height matches the player's, so nudges are relative to the player's lane.
    Utilities.SetY(transform, Utilities.GetY(GameRoot.PlayerMain.transform));
    // ShutDown runs first, so every run starts from clean counters and lists.
    StartCoroutine(SpawnEncounters_Coroutine());
  }

  public void AbortCoroutines()
  {
    foreach (Enemy e in spawnedEnemies)
    {
      // Stopping by name only halts enemy coroutines that were started by that string name.
      e.StopCoroutine("Move");
      e.StopCoroutine("Attack");
    }
    StopAllCoroutines();
  }

  public void ChangeTimeScaleForEnemies(float newTimeScale)
  {
    foreach (Enemy e in spawnedEnemies)
    {
      if (e.spriteAnimation != null)
        e.spriteAnimation.timeScale = newTimeScale;
      e.timeScale = newTimeScale;
    }
    // Stored so enemies created later inherit the new scale.
    timeScale = newTimeScale;
    GameRoot.Music.ChangeTimeScale(MusicManager.eCategory.GamePlay, newTimeScale);
  }

  public void ApplyItemSpeedAndSpawnFactor(float inItemSpeedAndSpawnFactor)
  {
    // A factor below 1 slows spawning and also raises enemy time scale by a third of the
    // shortfall. For example, 0.4 gives 1 + 0.6 times 0.33, about 1.2. Factors of 1 or more
    // restore time scale 1.
    float factor = (1 - inItemSpeedAndSpawnFactor);
    itemSpeedAndSpawnFactor = inItemSpeedAndSpawnFactor;

    foreach (Enemy e in spawnedEnemies)
    {
      e.speedFactor = itemSpeedAndSpawnFactor;

      if (factor > 0)
      {
        e.timeScale = 1 + factor * .33f;
      }
      else
      {
        e.timeScale = 1;
      }
    }
  }

  public void CleanUpItems()
  {
    int i = 0;
    while (i < allItems.Count)
    {
      ItemBase item = allItems[i];
      if (item != null)
      {
        // Keeps only items that are gathered and not yet used. Everything else is destroyed and
        // removed, while null entries are stepped over and left in the list.
        if (!item.gathered || item.WasUsed)
        {
          Destroy(item.gameObject);
          allItems.RemoveAt(i);
          continue;
        }
      }
      i += 1;
    }
  }

  public float GetPlayTimeSpeedFactor()
  {
    if (!GameRoot.IsRealGameActive())
      return 1;

    var tweaks = ColorSheepTweakables.Instance;
    float playTime = GetPlayTimeNormT();
    var difficulty = tweaks.GetDifficultyForEncounter(currentEncounter);
    float postLoopIncrease = roundsPastEndOfLoop * tweaks.GetPostLoopSpeedIncreasePerRound();
    // The curve value at normalized play time is scaled by the difficulty's maximum, then each
    // round past the loop's end adds a fixed increase.
    return 1 + difficulty.playtimeSpeedIncrease.Evaluate(playTime) * difficulty.speedFactorMax + postLoopIncrease;
  }

  public float GetPlayTimeSpawnFactor()
  {
    if (!GameRoot.IsRealGameActive())
      return 1;

    var tweaks = ColorSheepTweakables.Instance;
    float playTime = GetPlayTimeNormT();
    var difficulty = tweaks.GetDifficultyForEncounter(currentEncounter);
    return 1 + difficulty.playtimeSpawnIncrease.Evaluate(playTime) * difficulty.spawnFactorMax;
  }

  public float GetPlayerSkillSpawnFactor()
  {
    if (!GameRoot.IsRealGameActive())
      return 1;

    if (GameStateManager.IsActive(eGameStateType.Challenge))
      return 1 - maxSkillSpawnPct * GameRoot.PlayerMain.SkillFactor;

    if (GameStateManager.IsActive(eGameStateType.Easy))
      return 1 + 0;

    return 1;
  }

  public float GetPlayerSkillSpeedFactor()
  {
    if (!GameRoot.IsRealGameActive())
      return 1;

    if (GameStateManager.IsActive(eGameStateType.Challenge))
      return 1 + maxSkillSpeedPct * GameRoot.PlayerMain.SkillFactor;

    if (GameStateManager.IsActive(eGameStateType.Easy))
      return 1 + 0;

    return 1;
  }

  public float GetPlayTimeNormT()
  {
    var tweaks = ColorSheepTweakables.Instance;
    if (GameStateManager.IsActive(eGameStateType.Challenge))
      return Mathf.Min(loopingRoundNumber, tweaks.loopEndRoundChallenge) / (float)Mathf.Max(1, tweaks.loopEndRoundChallenge);

    if (GameStateManager.IsActive(eGameStateType.Insanity))
      return Mathf.Min(loopingRoundNumber, tweaks.loopEndRoundInsanity) / (float)Mathf.Max(1, tweaks.loopEndRoundInsanity);

    if (GameStateManager.IsActive(eGameStateType.Easy))
      return Mathf.Min(loopingRoundNumber, tweaks.loopEndRoundEasy) / (float)Mathf.Max(1, tweaks.loopEndRoundEasy);

    return 0;
  }
}
