// Stand-in for the game's Unity prefabs: the items wolves drop, their icons, and their effects around the sheep.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
    static exAtlas itemAtlas;
    static ItemPocketwatch pocketwatch;
    static ParticleSystem itemTrail;

    static void BuildItems(EnemySpawner spawner)
    {
        spawner.magicWandPrefab = MagicWandPrefab();
        spawner.shieldPrefab = Item<ItemShield>("Shield", "shieldIcon").gameObject;
        spawner.pocketwatchPrefab = PocketwatchPrefab().gameObject;
        spawner.entanglingPrefab = Item<ItemEntanglingRoots>("Entangling", "trapIcon").gameObject;
        spawner.gustOfWindPrefab = Item<ItemGustOfWind>("GustOfWind", "gustIcon").gameObject;
        spawner.rainbowBeamPrefab = Item<ItemRainbowBeam>("RainbowBeam", "rainbowIcon").gameObject;
        spawner.lightningPrefab = LightningPrefab();

        // The game's 10 to 20 kills between items (minKillToSpawnItem, maxKillToSpawnItem), scaled to a third at a
        // round's start and a tenth once its wolves are all out, as its rounds are short. The chance and the cap per
        // round are Inspector values the code no longer reads.
        spawner.baseItemChance = 0.1f;
        spawner.maxItemsPerRound = 1;
        spawner.levelProgressToItemSpawnScale = Curve(0, 0.3f, 1, 0.1f);
        spawner.itemLandXMin = -100;
        spawner.itemLandXMax = 400;
        spawner.itemsInShuffleBag = new List<ItemType> { ItemType.MagicWand, ItemType.Shield, ItemType.Pocketwatch, ItemType.Entangling, ItemType.GustOfWind, ItemType.RainbowBeam, ItemType.Lightning };
        spawner.itemsInShuffleBagEasy = new List<ItemType> { ItemType.Shield, ItemType.Pocketwatch, ItemType.Entangling, ItemType.GustOfWind, ItemType.Lightning };

        // Where the wand's bolts rise to, and the charge count beside the inventory button.
        new GameObject("ProjectileTarget") { tag = "ProjectileTarget" }.transform.position = new Vector3(0, 100, 0);
        var inventory = hud.itemButtons[0];
        inventory.sprite.atlas = inventory.expandingSprite.atlas = ItemAtlas();
        var count = Label(inventory.gameObject, "CountLabel", "", 0, -40);
        count.tag = "InventoryCount";
        count.enabled = false;
    }

    static exAtlas ItemAtlas()
    {
        if (itemAtlas != null) return itemAtlas;
        itemAtlas = ScriptableObject.CreateInstance<exAtlas>();
        itemAtlas.name = "Items";
        foreach (var icon in new[] { "slashRedIcon", "slashGreenIcon", "slashBlueIcon", "shieldIcon", "slowIcon", "trapIcon", "gustIcon", "rainbowIcon", "shockIcon" })
            itemAtlas.elements.Add(new exAtlas.Element { name = icon, width = 64, height = 64 });
        return itemAtlas;
    }

    // An item as tossed: its script, a trail, and an icon the sheep's tap finds on the Pickups layer.
    static T Item<T>(string name, string icon) where T : ItemBase
    {
        var prefab = Prefab(name);
        var item = Add<T>(prefab);
        if (itemTrail == null) itemTrail = Add<ParticleSystem>(Prefab("ItemTrail"));
        item.trailPrefab = itemTrail;
        item.tossFlips = 1;
        var sprite = ExSprite(prefab, "Sprite", 64, 64);
        sprite.SetSprite(ItemAtlas(), ItemAtlas().GetIndexByName(icon));
        sprite.gameObject.layer = LayerMask.NameToLayer("Pickups");
        Add<BoxCollider>(sprite.gameObject).size = new Vector3(100, 100, 10);
        return item;
    }

    static GameObject MagicWandPrefab()
    {
        var wand = Item<ItemMagicWand>("MagicWand", "slashRedIcon");
        var projectile = Prefab("WandProjectile");
        Add<TrailRenderer>(projectile);
        ExSprite(projectile, "Orb", 40, 40, Clip("orb", 0.4f, WrapMode.Loop));
        var slash = ExSprite(projectile, "Slash", 120, 20);
        ExSprite(slash.gameObject, "SlashGlow", 120, 30);
        Sound(projectile, "Launch", 0.5f);
        Sound(projectile, "Strike", 0.5f);
        var streaks = Child(projectile, "Streaks");
        for (int i = 0; i < 3; i++) ExSprite(streaks, "Streak" + i, 60, 4).enabled = false;
        wand.projectilePrefab = projectile.transform;
        wand.apexOffsetX = 150;
        wand.timeToApex = 0.6f;
        wand.timeToStrike = 0.3f;
        wand.moveToStrikeAcceleration = 8000;
        wand.timeDilation = Curve(0, 1.5f, 1, 0.5f);
        wand.maxScaleX = 2;
        wand.maxScaleY = 0.5f;
        wand.streakOpacity = Curve(0, 1, 1, 0);
        wand.slashTime = 0.3f;
        wand.slashMaxScaleX = 2;
        wand.streakMaxScaleX = 2;
        wand.slashFadeOutOpacity = Curve(0, 1, 1, 0);
        wand.slashGrowCurve = Curve(0, 0, 1, 1);
        return wand.gameObject;
    }

    // Built once: the spawner drops it and the sheep's clock effect reads its timings.
    static ItemPocketwatch PocketwatchPrefab()
    {
        if (pocketwatch != null) return pocketwatch;
        pocketwatch = Item<ItemPocketwatch>("Pocketwatch", "slowIcon");
        Add<AudioSource>(pocketwatch.gameObject).clip = new AudioClip { name = "Ticking", length = 4 };
        return pocketwatch;
    }

    static GameObject LightningPrefab()
    {
        var lightning = Item<ItemLightning>("Lightning", "shockIcon");
        lightning.lightningClip = Add<AudioSource>(lightning.gameObject);
        lightning.lightningClip.clip = new AudioClip { name = "Thunder", length = 2 };
        lightning.boltEffectPrefab = LightningEffect("LightningBolt");
        ExSprite(lightning.boltEffectPrefab, 80, 600, Clip("bolt", 0.3f)).spanim.playAutomatically = true;
        lightning.hitEffectPrefab = LightningEffect("LightningHit");
        return lightning.gameObject;
    }

    static GameObject LightningEffect(string name)
    {
        var effect = Prefab(name);
        Particles(effect, "Sparks", false, 0.5f);
        Add<ParticleSelfDestruct>(effect).timeToLive = 0.5f;
        return effect;
    }

    // ---- the effects, children of the sheep ----

    static ItemEffectPocketwatch PocketwatchEffect(GameObject player)
    {
        var go = Child(player, "PocketwatchEffect", 0, 200);
        var effect = Add<ItemEffectPocketwatch>(go);
        effect.pocketwatch = PocketwatchPrefab();
        effect.glow = ExSprite(go, "Glow", 300, 300);
        effect.clock = ExSprite(go, "Clock", 200, 200);
        effect.hourHand = ExSprite(go, "HourHand", 20, 60);
        effect.minuteHand = ExSprite(go, "MinuteHand", 15, 90);
        effect.particles = Particles(go, "Particles");
        effect.hourHandRotationPerSecond = 90;
        effect.minuteHandRotationPerSecond = 1080;
        effect.glowScale = 1.2f;
        effect.opacityCurve = Curve(0, 0, 0.1f, 1, 0.9f, 1, 1, 0);
        effect.handRotationCurve = Curve(0, 0, 0.2f, 1, 0.8f, 1, 1, 0);
        effect.glowScaleCurve = Curve(0, 0.5f, 0.5f, 1, 1, 0.5f);
        effect.glowOpacityCurve = Curve(0, 0, 0.2f, 0.8f, 0.8f, 0.8f, 1, 0);
        return effect;
    }

    static ItemEffectGustOfWind GustOfWindEffect(GameObject player)
    {
        var go = Child(player, "GustOfWindEffect");
        var effect = Add<ItemEffectGustOfWind>(go);
        effect.waveFront = ExSprite(go, "WaveFront", 200, 500);
        effect.birds = new exSprite[2];
        for (int i = 0; i < effect.birds.Length; i++)
        {
            effect.birds[i] = ExSprite(go, "Bird" + i, 60, 40, Clip("birdFly", 0.4f, WrapMode.Loop));
            effect.birds[i].spanim.playAutomatically = true;
            effect.birds[i].transform.localPosition = new Vector3(100 + 150 * i, 150 + 50 * i, 0);
        }
        effect.leaves = new[] { Particles(go, "Leaves0"), Particles(go, "Leaves1") };
        effect.sparkles = Particles(go, "Sparkles");
        effect.trails = new[] { Add<TrailRenderer>(Child(go, "Trail")) };
        effect.opacityCurve = Curve(0, 0, 0.1f, 1, 0.8f, 1, 1, 0);
        effect.birdSound = Sound(go, "BirdSound", 2);
        effect.gustSound = Sound(go, "GustSound", 2.5f);
        return effect;
    }

    static ItemEffectEntanglingRoots EntanglingRootsEffect(GameObject player)
    {
        var go = Child(player, "EntanglingRootsEffect");
        var effect = Add<ItemEffectEntanglingRoots>(go);
        var vines = Prefab("EntanglingVines");
        ExSprite(vines, "SummonCircle", 150, 60);
        ExSprite(vines, "Vines", 140, 120, Clip("vinesGrow", 0.4f));
        ExSprite(vines, "VinesOverlay", 140, 120);
        Particles(vines, "Shatter", false, 0.5f).duration = 0.3f;
        effect.vinesPrefab = vines.transform;
        effect.treeShort = Prefab("TreeShort").transform;
        ExSprite(effect.treeShort.gameObject, "Sprite", 160, 200);
        effect.treeTall = Prefab("TreeTall").transform;
        ExSprite(effect.treeTall.gameObject, "Sprite", 180, 320);
        effect.treeCount = 3;
        effect.firefliesParticleSystem = Particles(go, "Fireflies");
        effect.fireflySpeed = 60;
        effect.summonCircleRotationCurve = Curve(0, 1, 1, 0.3f);
        effect.summonCircleOpacityCurve = Curve(0, 0, 1, 1);
        effect.summonCircleScaleCurve = Curve(0, 0.2f, 1, 1);
        effect.summonCircleRotationRate = 4;
        effect.vinesOverlayOpacityCurve = Curve(0, 0, 1, 1);
        effect.treeEnterOpacityCurve = Curve(0, 0, 1, 1);
        effect.treeExitOpacityCurve = Curve(0, 1, 1, 0);
        effect.treeScaleCurve = Curve(0, 0, 0.8f, 1.1f, 1, 1);
        effect.timeToAllTreesVisible = 0.5f;
        effect.timeToTreeFullOpacity = 0.3f;
        effect.timeToTreeFullScale = 0.4f;
        effect.timeToTrapSpring = 0.8f;
        effect.timeSpentEntangled = 3;
        effect.timeToBreakVines = 0.5f;
        effect.timeToFadeOutTrees = 0.5f;
        effect.timeTreeFullOpacity = 3;
        effect.timeToSummonCircleFull = 0.5f;
        effect.timeToSummonCircleFadeOut = 0.3f;
        effect.timeToAllSummonCirclesVisible = 0.4f;
        effect.rootsSound = Sound(go, "RootsSound", 1.5f);
        return effect;
    }

    static ItemEffectShield ShieldEffect(GameObject player)
    {
        var go = Child(player, "ShieldEffect");
        var effect = Add<ItemEffectShield>(go);
        effect.blowoutPreventer = ExSprite(go, "BlowoutPreventer", 240, 240);
        effect.shield = ExSprite(go, "Shield", 220, 220);
        effect.shimmer = ExSprite(go, "Shimmer", 220, 220, Clip("shimmer", 0.5f));
        effect.shockwave = ExSprite(go, "Shockwave", 100, 100);
        effect.sparkles = Particles(go, "Sparkles");
        effect.pop = Particles(go, "Pop", false, 0.5f);
        effect.formSound = Sound(go, "FormSound", 1);
        effect.breakSound = Sound(go, "BreakSound", 1);
        return effect;
    }

    static ItemEffectRainbowBeam RainbowBeamEffect(GameObject player)
    {
        var go = Child(player, "RainbowBeamEffect", 80, 30);
        var effect = Add<ItemEffectRainbowBeam>(go);
        effect.glowBall = ExSprite(go, "GlowBall", 120, 120);
        effect.outerBeamBase = ExSprite(go, "OuterBeamBase", 60, 140);
        effect.outerBeamStretch = ExSprite(Child(go, "OuterBeamStretch", 530, 0), 1000, 140);
        effect.innerBeamBase = ExSprite(go, "InnerBeamBase", 60, 80);
        effect.innerBeamStretch = ExSprite(Child(go, "InnerBeamStretch", 530, 0), 1000, 80);
        effect.edgeShimmerTop = ExSprite(Child(go, "EdgeShimmerTop", 530, 70), 1000, 20);
        effect.edgeShimmerBottom = ExSprite(Child(go, "EdgeShimmerBottom", 530, -70), 1000, 20);
        effect.wrapEffect = ExSprite(go, "WrapEffect", 200, 200);
        effect.dashSparkle = Particles(go, "DashSparkle");
        effect.longSparkle = Particles(go, "LongSparkle");
        effect.crescent = Particles(go, "Crescent");
        effect.yellowLine = Particles(go, "YellowLine");
        effect.formingInnerAlphaCurve = Curve(0, 0, 1, 1);
        effect.formingInnerScaleYCurve = Curve(0, 0, 0.7f, 1.2f, 1, 1);
        effect.formingOuterAlphaCurve = Curve(0, 0, 1, 1);
        effect.formingOuterScaleYCurve = Curve(0, 0, 0.7f, 1.2f, 1, 1);
        // The wolves slow to a quarter while the beam holds, and come back to full speed in the outro.
        effect.formingTimeScale = Curve(0, 1, 1, 0.25f);
        effect.outroTimeScale = Curve(0, 0.25f, 1, 1);
        effect.outerBeamUndulate = Curve(0, 0, 0.1f, 1, 0.2f, 0, 0.3f, -1, 0.4f, 0);
        effect.outerBeamUndulate.postWrapMode = WrapMode.Loop;
        effect.rainbowHum = Sound(go, "RainbowHum", 5);
        effect.effectGradientOptions = new GradientEffect.GradientEffectOptions { speed = 2000 };
        effect.colorCyclePeriod = 0.1f;
        effect.gradientCycleColors = new[]
        {
            new Color(1, 0, 0), new Color(1, 0.5f, 0), new Color(1, 1, 0), new Color(0, 1, 0),
            new Color(0, 1, 1), new Color(0, 0, 1), new Color(1, 0, 1),
        };
        return effect;
    }

    // ---- small helpers ----

    // A curve through (time, value) pairs, flat at each key as Unity makes them.
    static AnimationCurve Curve(params float[] timeValues)
    {
        var keys = new Keyframe[timeValues.Length / 2];
        for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(timeValues[2 * i], timeValues[2 * i + 1]);
        return new AnimationCurve(keys);
    }

    static ParticleSystem Particles(GameObject parent, string name, bool loop = true, float lifetime = 1)
    {
        var particles = Add<ParticleSystem>(Child(parent, name));
        particles.loop = loop;
        particles.startLifetime = lifetime;
        return particles;
    }

    static AudioSource Sound(GameObject parent, string name, float length)
    {
        var source = Add<AudioSource>(Child(parent, name));
        // Unity's AudioClip has no public constructor and a read-only length, so a real clip comes
        // from AudioClip.Create or an imported asset; here a clip is made directly with its name
        // and length set.
        source.clip = new AudioClip { name = name, length = length };
        return source;
    }
}
