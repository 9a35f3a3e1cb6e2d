// Stand-in for the game's Unity scene and prefabs: the sheep, the wolves and their spawner, the HUD and the play panels.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
    static HUDController hud;

    // A clip of the given length (ten frames a second) with events sent at the given times.
    static exSpriteAnimClip Clip(string name, float length, WrapMode wrap = WrapMode.Once, params (float time, string method)[] events)
    {
        var clip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
        clip.name = name;
        clip.frameRate = 10;
        clip.frameCount = Mathf.Max(1, Mathf.RoundToInt(length * 10));
        clip.wrapMode = wrap;
        foreach (var e in events) clip.eventInfos.Add(new exSpriteAnimClip.EventInfo { time = e.time, methodName = e.method });
        return clip;
    }

    // An ex2D sprite (with its renderer), animated when clips are given.
    static exSprite ExSprite(GameObject go, float width, float height, params exSpriteAnimClip[] clips)
    {
        Add<MeshRenderer>(go).sharedMaterial = new Material(Shader.Find("ex2D/Alpha Blended"));
        var sprite = Add<exSprite>(go);
        sprite.width = width;
        sprite.height = height;
        if (clips.Length > 0)
        {
            var anim = Add<exSpriteAnimation>(go);
            anim.animations.AddRange(clips);
            anim.defaultAnimation = clips[0];
        }
        return sprite;
    }

    static exSprite ExSprite(GameObject parent, string name, float width, float height, params exSpriteAnimClip[] clips)
    {
        return ExSprite(Child(parent, name), width, height, clips);
    }

    static GameObject Panel(string name)
    {
        var panel = Child(uiRoot, name, 0, 0, false);
        Add<UIPanel>(panel);
        return panel;
    }

    static void BuildPlay()
    {
        BuildHUD();
        BuildPlayer();
        BuildSpawner();
        BuildTutorial();
        BuildScores();
    }

    static void BuildHUD()
    {
        var panel = Panel("PanelPlay");
        hud = Add<HUDController>(panel);

        // The score label's grandparent holds the score display (the tutorial hides it by that path).
        var scoreRoot = Child(Child(panel, "ScoreAnchor", 0, 300), "ScoreRoot");
        Slide(scoreRoot, 0, 200, 0.5f, true);
        hud.scoreLabel = Label(scoreRoot, "ScoreLabel", "0");
        hud.multiplierLabel = Label(scoreRoot, "MultiplierLabel", "", 150, 0);
        hud.multiplierText = Add<MultiplierJuicer>(hud.multiplierLabel.gameObject);
        hud.multiplierText.scaleFactor = 1.5f;
        hud.multiplierText.effectDuration = 0.3f;
        hud.multiplierText.undulatePeriod = 1;
        hud.multiplierText.undulateScaleFactor = 1.1f;
        hud.multiplierText.colors = new[] { Color.white, Color.yellow };
        hud.multiplierText.colorCyclePeriod = 1;
        hud.comboLabel = Label(scoreRoot, "ComboLabel", "", 0, -50);
        hud.scoreEndPoints = new List<Transform> { Child(scoreRoot, "ScoreEnd").transform };

        var colorButtons = Child(panel, "ColorButtons", 0, -300);
        Slide(colorButtons, 0, -200, 0.5f, true);
        var resetRoot = Child(panel, "ResetRoot", -550, 300);
        Slide(resetRoot, -200, 0, 0.5f, true);
        var resetButton = Button(resetRoot, "ResetButton", null, null, null);
        hud.resetButton = Add<UIButtonDelegate>(resetButton);

        var notification = Child(panel, "Notification", 0, 100);
        Slide(notification, 0, 400, 0.5f, true);
        hud.notificationLabelBG = Sprite(notification, "NotificationBG");
        hud.notificationLabel = Label(notification, "NotificationLabel", "");

        var itemRoot = Child(panel, "ItemRoot", 550, 300);
        Slide(itemRoot, 200, 0, 0.5f, true);
        var item = Button(itemRoot, "InventoryButton", null, null, null);
        var inventory = Add<InventoryButtonController>(item);
        inventory.sprite = ExSprite(item, "Sprite", 60, 60);
        inventory.expandingSprite = ExSprite(item, "ExpandingSprite", 60, 60);
        inventory.sparkles = Add<ParticleSystem>(Child(item, "Sparkles"));
        hud.itemButtons = new List<InventoryButtonController> { inventory };

        var sheep = Button(panel, "SheepButton", null, null, null, -350, -150);
        var sheepButton = Add<SheepButtonController>(sheep);
        sheepButton.imageButton = Add<UIImageButton>(sheep);
        sheepButton.imageButton.target = Sprite(sheep, "Sprite");
        Add<RestartButtonController>(Button(panel, "RestartButton", null, null, null, 450, -300));
        Wire(hud);

        BuildPause(panel);
        BuildNextRound(scoreRoot);
    }

    static void BuildNextRound(GameObject hudScoreRoot)
    {
        var panel = Panel("PanelNextRound");
        var next = Add<NextRoundController>(panel);
        next.hudScoreRoot = hudScoreRoot;
        var roundComplete = Child(panel, "RoundComplete", 0, 0, false);
        next.roundCompleteLabel = Label(roundComplete, "RoundCompleteLabel", "", 0, 150).gameObject;
        Slide(next.roundCompleteLabel, 0, 500);
        next.bonusRoot = Child(panel, "BonusRoot", 0, 0, false);
        next.bonusTextRoot = Child(next.bonusRoot, "BonusText");
        next.roundBonusLabel = Label(next.bonusTextRoot, "RoundBonusLabel", "ROUND BONUS", -100, 50);
        next.roundBonusPointsLabel = Label(next.bonusTextRoot, "RoundBonusPointsLabel", "", 150, 50);
        next.perfectBonusLabel = Label(next.bonusTextRoot, "PerfectBonusLabel", "PERFECT BONUS", -100, 0);
        next.perfectBonusPointsLabel = Label(next.bonusTextRoot, "PerfectBonusPointsLabel", "", 150, 0);
        next.bonusStartOffset = next.perfectBonusStartOffset = new Vector3(-200, 0, 0);
        var nextRoot = Child(panel, "NextRoundRoot", 0, 0, false);
        next.nextRoundButton = Button(Child(nextRoot, "Anchor", 0, -200), "NextRoundButton", panel, "Exit", "NEXT ROUND");
        Add<NextRoundButtonController>(next.nextRoundButton);
        next.nextRoundSound = Add<AudioSource>(panel);
        next.nextRoundSound.clip = new AudioClip { name = "NextRound" };
    }

    static UISlider Slider(GameObject parent, string name, Color color, string labelFormat, float x)
    {
        var go = Child(parent, name, x, 80);
        var slider = Add<UISlider>(go);
        var label = Label(go, "Label", "", 0, 40).gameObject;
        Add<SliderLabel>(label).labelFormat = labelFormat;
        slider.eventReceiver = label;
        slider.foreground = Sprite(go, "Foreground").transform;
        slider.thumb = Sprite(go, "Thumb").transform;
        Add<UIButtonColor>(slider.thumb.gameObject);
        Sprite(go, "Background");
        Add<TintSlider>(go).sliderColor = color;
        return slider;
    }

    static UIDoubleImageButton ColorButton(GameObject parent, string name, float x)
    {
        var go = Button(parent, name, null, null, null, x, 0);
        var button = Add<UIDoubleImageButton>(go);
        button.target = Sprite(go, "Sprite");
        return button;
    }

    static void BuildPlayer()
    {
        var go = new GameObject("Player");
        go.transform.position = new Vector3(-350, -150, 0);
        ExSprite(go, 150, 150,
            Clip("Idle", 1, WrapMode.Loop), Clip("Beam", 0.5f), Clip("Scared", 1, WrapMode.Loop), Clip("Relieved", 0.5f),
            Clip("WinIntro", 0.5f), Clip("Win", 1, WrapMode.Loop), Clip("Death", 1), Clip("RainbowBeam", 1));
        Add<GradientEffect>(go);
        Add<Health>(go).defaultNumber = 1;
        var player = Add<Player>(go);

        var colorButtons = hud.transform.Find("ColorButtons").gameObject;
        player.SliderR = Slider(colorButtons, "SliderR", Color.red, "Red %c", -200);
        player.SliderG = Slider(colorButtons, "SliderG", Color.green, "Green %c", 0);
        player.SliderB = Slider(colorButtons, "SliderB", Color.blue, "Blue %c", 200);
        player.ButtonR = ColorButton(colorButtons, "ButtonR", -200);
        player.ButtonG = ColorButton(colorButtons, "ButtonG", 0);
        player.ButtonB = ColorButton(colorButtons, "ButtonB", 200);
        player.ButtonHalf = ColorButton(colorButtons, "ButtonHalf", -400);
        player.ButtonFull = ColorButton(colorButtons, "ButtonFull", 400);

        var beam = Child(go, "Beam", 500, 50);
        ExSprite(beam, 1000, 60, Clip("beam", 0.5f));
        player.beam = Add<Beam>(beam);
        player.beam.ownerPlayer = player;
        player.beam.fireSource = Add<AudioSource>(beam);
        ExSprite(beam, "Glowball", 80, 80);
        ExSprite(beam, "Beam (Additive)", 1000, 60, Clip("beam", 0.5f));

        player.shadow = ExSprite(go, "Shadow", 150, 30);
        player.reliefPuffSprite = ExSprite(go, "ReliefPuff", 150, 150, Clip("sheepPuff", 0.5f));
        player.explosionSprite0 = ExSprite(go, "Explosion0", 200, 200, Clip("explosion", 0.5f));
        player.explosionSprite1 = ExSprite(go, "Explosion1", 200, 200, Clip("explosion", 0.5f));
        player.explosionSprite2 = ExSprite(go, "Explosion2", 200, 200, Clip("explosion", 0.5f));
        player.ringSprite0 = ExSprite(go, "Ring0", 150, 150);
        player.ringSprite1 = ExSprite(go, "Ring1", 150, 150);
        player.ringSprite2 = ExSprite(go, "Ring2", 150, 150);
        player.colorChangeRing = ExSprite(go, "ColorChangeRing", 150, 150);
        player.ringExplodeTime = 0.5f;
        player.ringScaleFactor = 2;
        player.colorChangeRingMaxScale = 2;
        player.colorChangeRingScaleTime = 0.3f;
        player.enemyDangerDistancePctChallenge = 0.25f;
        player.enemyDangerDistancePctInsanity = 0.3f;
        player.roundMultiplierCap = 10;
        player.killTextPrefab = KillTextPrefab();
        player.pocketwatchEffect = PocketwatchEffect(go);
        player.gustOfWindEffect = GustOfWindEffect(go);
        player.entanglingRootsEffect = EntanglingRootsEffect(go);
        player.shieldEffect = ShieldEffect(go);
        player.rainbowBeamEffect = RainbowBeamEffect(go);
        Wire(player);
    }

    static GameObject KillTextPrefab()
    {
        var prefab = Prefab("KillText");
        var text = Add<PerfectMatchText>(prefab);
        text.label = Add<UILabel>(prefab);
        return prefab;
    }

    static void BuildSpawner()
    {
        var go = new GameObject("EnemySpawner");
        // Just past the right edge of the 1520 units wide game view, so wolves walk in from off screen.
        go.transform.position = new Vector3(860, -150, 0);
        var spawner = Add<EnemySpawner>(go);
        spawner.enemyPrefab = WolfPrefab("Wolf", typeof(Enemy));
        spawner.enemyDummyPrefab = WolfPrefab("DummyWolf", typeof(Dummy));
        BuildItems(spawner);
        spawner.dummyWolfColorIndices = new List<int> { 0, 1, 2, 3, 4, 5 };
        spawner.challengeRampEncounters = Encounters("ChallengeRamp1", "ChallengeRamp2", "ChallengeRamp3");
        spawner.challengeLoopEncounters = Encounters("ChallengeLoop1", "ChallengeLoop2");
        spawner.insanityRampEncounters = Encounters("InsanityRamp1", "InsanityRamp2");
        spawner.insanityLoopEncounters = Encounters("InsanityLoop1");
        spawner.easyRampEncounters = Encounters("EasyRamp1", "EasyRamp2");
        spawner.easyLoopEncounters = Encounters("EasyLoop1");
        Wire(spawner, 0);
    }

    static List<Encounter> Encounters(params string[] names)
    {
        return names.Select(n => Asset<Encounter>("Encounters/" + n)).ToList();
    }

    static GameObject WolfPrefab(string name, System.Type type)
    {
        var wolf = Prefab(name);
        var sprite = Child(wolf, "Sprite");
        ExSprite(sprite, 120, 100,
            Clip("Walk", 0.8f, WrapMode.Loop), Clip("Bite", 0.6f, WrapMode.Once, (0.2f, "NotifyBiteAchievementStart"), (0.4f, "NotifyBiteApex")),
            Clip("Death", 0.8f), Clip("DeathByLightning", 0.8f), Clip("Knockback", 0.4f), Clip("ColorShotOff", 0.4f),
            Clip("Jump", 0.5f), Clip("Land", 0.3f), Clip("Stuck", 1, WrapMode.Loop));
        Add<WolfSpriteAnimationEvent>(sprite);
        // Unity's AnimationClip.length is read-only and is worked out from the clip's curves, but
        // here a clip with no curves is given a length of one second directly.
        Add<Animation>(sprite).AddClip(new AnimationClip { name = "WolfJumpIn", length = 1 }, "WolfJumpIn");
        ExSprite(wolf, "Shadow", 100, 20);
        Add<Health>(wolf).defaultNumber = 1;
        var data = Prefab(name + "Data");
        data.AddComponent(typeof(Enemy).Assembly.GetType("EnemyData"));
        var enemy = (Enemy)wolf.AddComponent(type);
        enemy.enemyDataPrefab = data;
        // Knock backs in the play area's units (the sheep stands about 970 units from where wolves enter).
        enemy.normalKnockbackCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.4f, 40));
        enemy.lightningKnockbackCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.4f, 0), new Keyframe(0.8f, 40));
        enemy.biteSource = Add<AudioSource>(wolf);
        enemy.deathSource = Add<AudioSource>(wolf);
        return wolf;
    }

    static void BuildPause(GameObject playPanel)
    {
        var panel = Panel("PanelPause");
        var pause = Add<PauseController>(panel);
        pause.pauseButton = Add<UIButtonDelegate>(Button(playPanel, "PauseButton", null, null, null, 550, -300));
        var pausedRoot = Child(panel, "PausedRoot");
        pause.continueButton = Add<UIButtonDelegate>(Button(pausedRoot, "ContinueButton", null, null, "CONTINUE", 0, 60));
        pause.mainMenuButton = Add<UIButtonDelegate>(Button(pausedRoot, "MainMenuButton", null, null, "MAIN MENU", 0, -60));
        pause.volumeButton = Button(panel, "VolumeButton", null, null, null, 400, -300);
        var sound = Add<SoundController>(pause.volumeButton);
        sound.on = Sprite(pause.volumeButton, "On");
        sound.off = Sprite(pause.volumeButton, "Off");
        pause.whenPausedAnchors = new[] { pausedRoot };
        pause.vignetteController = uiRoot.transform.Find("PanelVignette").GetComponent<VignetteController>();
    }

    static GameObject BackgroundProps(BackgroundManager.eBackground type)
    {
        var props = Prefab(type + "Props");
        Add<LandingPoint>(Child(props, "LandingPoint", 300, -100)).startingPoint = true;
        Add<LandingPoint>(Child(props, "CheeringPoint", -200, -100)).cheeringOnly = true;
        if (type == BackgroundManager.eBackground.Field)
        {
            // Starts off screen to the left and crosses the menu's background each time the props are made.
            var cloud = Child(props, "Cloud", -1350, 150);
            ExSprite(cloud, 200, 100);
            Add<RandomScreenTransit>(cloud);
        }
        return props;
    }

    static void BuildCreatures(CreatureManager creatures)
    {
        creatures.creaturePackages = new List<CreatureManager.CreaturePackage>
        {
            Creature("Bunny", typeof(BasicCreature), CreatureManager.eCreatureSpawnType.OnRound, 0),
            Creature("Bird", typeof(FlyingCreature), CreatureManager.eCreatureSpawnType.RandomAfterRound, 1),
        };
    }

    static CreatureManager.CreaturePackage Creature(string name, System.Type type, CreatureManager.eCreatureSpawnType spawn, int round)
    {
        var prefab = Prefab(name);
        var body = Child(prefab, "Sprite");
        ExSprite(body, 80, 80);
        var creature = (Creature)body.AddComponent(type);
        creature.cheerOnArrival = true;
        creature.behaviorAnimationSets = new[]
        {
            new Creature.BehaviorAnimationSet { behavior = global::Creature.eBehavior.Entrance, core = Clip(name + "Entrance", 1) },
            new Creature.BehaviorAnimationSet { behavior = global::Creature.eBehavior.Idle, core = Clip(name + "Idle", 1, WrapMode.Loop) },
            new Creature.BehaviorAnimationSet { behavior = global::Creature.eBehavior.CheerForRound, core = Clip(name + "Cheer", 1, WrapMode.Loop) },
            new Creature.BehaviorAnimationSet { behavior = global::Creature.eBehavior.Excited, core = Clip(name + "Excited", 1) },
            new Creature.BehaviorAnimationSet { behavior = global::Creature.eBehavior.Scared, core = Clip(name + "Scared", 1, WrapMode.Loop) },
            new Creature.BehaviorAnimationSet { behavior = global::Creature.eBehavior.Flying, core = Clip(name + "Fly", 0.5f, WrapMode.Loop) },
            new Creature.BehaviorAnimationSet { behavior = global::Creature.eBehavior.ItemDropped, core = Clip(name + "Look", 1) },
            new Creature.BehaviorAnimationSet { behavior = global::Creature.eBehavior.ItemUsed, core = Clip(name + "Hop", 1) },
        };
        creature.audioClips = new AudioClip[0];
        Wire(creature, 0);
        var triggers = new[] { eGameStateType.Challenge, eGameStateType.Insanity, eGameStateType.Easy }
            .Select(mode => new CreatureManager.CreatureTrigger { gameState = mode, spawnType = spawn, round = round }).ToArray();
        return new CreatureManager.CreaturePackage { creaturePrefab = prefab, name = name, triggers = triggers };
    }
}
