/*
 * A wand item with three charges that picks red, green or blue at Initialize and tints its icon to
 * match. On Activate it launches one projectile at every on-screen living enemy whose true color
 * has a nonzero value in that channel. Each projectile runs its own coroutine: after a staggered
 * delay it arcs from the player to a random point near the shared apex target, then drifts until
 * every entry in the shared projectiles list has reached its apex. It then accelerates into its
 * enemy, kills it and plays a slash with streaks before removing itself from the list.
 * WaitForProjectileCompletion_Coroutine watches that list to re-enable firing, and destroys the
 * item once no charges remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ItemMagicWand : ItemBase
{
    /// <summary>
    /// Static, so one cached apex transform is shared by every wand instance; it is filled lazily
    /// through apexTarget.
    /// </summary>
    private static Transform _apexTarget;

    /// <summary>
    /// Multiplies Utilities.randomValueIncludeNegation to spread each projectile's apex
    /// horizontally around the apex target.
    /// </summary>
    public Transform projectilePrefab;
    public float apexOffsetX;
    /// <summary>
    /// Climb duration measured in dilated time, because the climb loop advances t by deltaTime
    /// times the timeDilation curve.
    /// </summary>
    public float timeToApex;
    public float timeToStrike;
    /// <summary>
    /// Each launch waits a random minDelay..maxDelay longer than the previous one.
    /// </summary>
    public float minDelay = 0.25f;
    public float maxDelay = 0.75f;
    /// <summary>
    /// Speed of the straight drift while a projectile waits at its apex for the others.
    /// </summary>
    public float waitDriftSpeed = 5f;

    /// <summary>
    /// Added to the strike velocity every second along the current direction to the target, so the
    /// velocity keeps growing for the whole strike.
    /// </summary>
    public float moveToStrikeAcceleration;
    /// <summary>
    /// Sampled at normalized climb progress; a value of 2 makes that part of the climb advance
    /// twice as fast.
    /// </summary>
    public AnimationCurve timeDilation;

    /// <summary>
    /// Orb scale reached at the end of the strike, lerped linearly from its starting scale.
    /// </summary>
    public float maxScaleX;
    public float maxScaleY;
    public AnimationCurve streakOpacity;

    /// <summary>
    /// Length of the slash phase; every streak is timed to finish when it ends.
    /// </summary>
    public float slashTime;
    public float slashMaxScaleX;
    public float streakMaxScaleX;
    public AnimationCurve slashFadeOutOpacity;
    public AnimationCurve slashGrowCurve;
    /// <summary>
    /// Distance the arc swings to the left of the player at the midpoint of the climb.
    /// </summary>
    public float xLeftOffset = 50f;
    public float streakAngleDeviation = 25f;
    /// <summary>
    /// Vertical streak offset reached when a streak is rotated by the full streakAngleDeviation.
    /// </summary>
    public float streakYDeviation = 10f;

    /// <summary>
    /// Set to 3 in Awake and reduced by one per Activate.
    /// </summary>
    private int chargeCount;
    /// <summary>
    /// False from Activate until the projectiles list empties, which blocks CanUseItem during a
    /// volley.
    /// </summary>
    private bool canRefire = true;
    /// <summary>
    /// 0 is red, 1 is green, 2 is blue; it selects the TrueColor component checked in CanUseItem
    /// and Activate, and stays 0 until Initialize runs.
    /// </summary>
    private int colorSelection;

    /// <summary>
    /// Looks up the object tagged ProjectileTarget and caches it; if none exists it returns null
    /// and searches again on the next access.
    /// </summary>
    private Transform apexTarget
    {
        get
        {
            if (_apexTarget == null)
            {
                GameObject tgt = GameObject.FindGameObjectWithTag("ProjectileTarget");
                if (tgt != null)
                {                    
                    _apexTarget = tgt.transform;                    
                }
            }

            return _apexTarget;
        }
    }

    /// <summary>
    /// Holds the projectile and its apex flag. Every projectile coroutine reads all of these flags
    /// to wait for the rest.
    /// </summary>
    class ProjectileData
    {
        public Transform projectile;
        public bool hasReachedApex;
    }
    
    /// <summary>
    /// Entries are added in Activate and removed by each projectile coroutine when its slash ends.
    /// An empty list means the volley is over.
    /// </summary>
    [HideInInspector]
    List<ProjectileData> projectiles = new List<ProjectileData>();

    List<AnimationCurve> curvesX = new List<AnimationCurve>();
    List<AnimationCurve> curvesY = new List<AnimationCurve>();

    protected override void Awake()
    {
        base.Awake();
        chargeCount = 3;
        itemType = ItemType.MagicWand;
    }

    /// <summary>
    /// Usable only when the base check passes, no volley is in flight, and at least one living
    /// on-screen enemy has a positive value in the selected channel. For example, with
    /// colorSelection 1, an enemy whose TrueColor is (1,0,0) does not count, but (0,0.5,1) does.
    /// </summary>
    public override bool CanUseItem()
    {
        if (!base.CanUseItem())
            return false;
        if (!canRefire)
            return false;

        bool canUse = false;
        foreach (Enemy e in GameRoot.EnemySpawnerMain.living)
        {
            float inputRGB = 0.0f;
            switch (colorSelection)
            {
                case 0:
                    inputRGB = e.TrueColor.r; 
                    break;
                case 1:
                    inputRGB = e.TrueColor.g;
                    break;
                case 2:
                    inputRGB = e.TrueColor.b;
                    break;
            }
        
            if(inputRGB > 0.0f && !e.IsOffscreen())
            {
                canUse = true;
                break;
            }
        }

        return canUse;
    }

    /// <summary>
    /// The int overload of Random.Range excludes its maximum, so colorSelection is 0, 1 or 2. Each
    /// value sets the matching icon sprite by name and the render and input colors.
    /// </summary>
    public override void Initialize(Vector3 spawnPosition, Vector3 landingPosition, float maxWorldHeight)
    {
        base.Initialize(spawnPosition, landingPosition, maxWorldHeight);

        exSprite spr = GetComponentInChildren<exSprite>();
        Color col = Color.red;
        colorSelection = Random.Range(0, 3);

        switch (colorSelection)
        {
            case 0:
                col = Color.red;
                spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName("slashRedIcon"), false);
                break;
            case 1:
                col = Color.green;
                spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName("slashGreenIcon"), false);
                break;
            case 2:
                col = Color.blue;
                spr.SetSprite(spr.atlas, spr.atlas.GetIndexByName("slashBlueIcon"), false);
                break;
        }

        renderColor = inputColor = col;
    }

    /// <summary>
    /// Collects every target before spawning anything, so enemyCount passed to KillEnemy is the
    /// size of the whole volley.
    /// </summary>
    public override void Activate()
    {
        GameRoot.PlayerMain.activeItem = this;
        canRefire = false;
        List<Enemy> enemiesToKill = new List<Enemy>();
        foreach (Enemy e in GameRoot.EnemySpawnerMain.living)
        {
            if (e.IsOffscreen())
                continue;
            float e_inputRGB = 0.0f;
            switch (colorSelection)
            {
                case 0:
                    e_inputRGB = e.TrueColor.r; 
                    break;
                case 1:
                    e_inputRGB = e.TrueColor.g;
                    break;
                case 2:
                    e_inputRGB = e.TrueColor.b;
                    break;
            }

            if(e_inputRGB > 0.0f)
            {
                enemiesToKill.Add(e);
            }
        }

        Vector3 playerPos = GameRoot.PlayerMain.center;
        // The player position takes the apex target's depth; each spawn position then takes its
        // own enemy's depth.
        playerPos.z = Utilities.GetZ(apexTarget);

        float delay = 0f;
        foreach (Enemy e in enemiesToKill)
        {
            e.canBite = false;
            Vector3 spawnPosition = playerPos;
            spawnPosition.z = Utilities.GetZ(e.transform);
            Transform projectile = Instantiate(projectilePrefab, spawnPosition, Quaternion.identity) as Transform;
            
            ProjectileData projectileData = new ProjectileData() 
            {
                projectile = projectile 
            };

            projectiles.Add(projectileData);

            // Strips the suffix that Instantiate appends to clone names.
            projectile.name = Utilities.RemoveCloneSuffix(projectile.name);
            projectile.parent = this.transform;

            exSpriteAnimation anim = projectile.GetComponentInChildren<exSpriteAnimation>();
            anim.PlayDefault();
            exSpriteAnimState animState = anim.GetCurrentAnimation();            
            // A random start time puts the projectiles' animations out of step with each other.
            animState.time = Random.Range(0f, animState.length);
            

            Transform orb = Utilities.FindInChildren(projectile, "Orb");
            exSprite orbSprite = orb.GetComponent<exSprite>();

            float randomApexOffsetX = Utilities.randomValueIncludeNegation * apexOffsetX;

            // The vertical offset runs from 0 up to the point where the orb's top edge touches
            // Screen.height. For example, with Screen.height 768, apex Y 500 and orb height 40,
            // the offset is 0..248, so destY is 500..748.
            float randomApexOffsetY = Random.Range(0f, Screen.height - Utilities.GetY(apexTarget) - orbSprite.height/2f);

            Vector2 randomApexOffset = new Vector2(randomApexOffsetX, randomApexOffsetY);

            float origX = playerPos.x;
            float destX = Utilities.GetX(apexTarget) + randomApexOffset.x;

            float origY = playerPos.y;
            float destY = Utilities.GetY(apexTarget) + randomApexOffset.y;


            // The X path starts at the player, dips xLeftOffset to the left at the halfway point
            // and ends at destX; with origX 100 the keys are 100, 50 and destX. Y uses only two
            // keys.
            AnimationCurve xAnimationCurve = new AnimationCurve();
            xAnimationCurve.AddKey(new Keyframe(0f, origX));
            xAnimationCurve.AddKey(new Keyframe(0.5f, origX-xLeftOffset));
            xAnimationCurve.AddKey(new Keyframe(1f, destX));

            AnimationCurve yAnimationCurve = new AnimationCurve();
            yAnimationCurve.AddKey(new Keyframe(0f, origY));
            yAnimationCurve.AddKey(new Keyframe(1f, destY));

            curvesX.Add(xAnimationCurve);
            curvesY.Add(yAnimationCurve);

            // The first projectile gets a delay of 0. With the default delays, the third one
            // launches between 0.5 and 1.5 seconds later.
            StartCoroutine(Projectile_Coroutine(xAnimationCurve, yAnimationCurve, projectileData, e, enemiesToKill.Count(), delay));
            delay += Random.Range(minDelay, maxDelay);
        }

        StartCoroutine(WaitForProjectileCompletion_Coroutine());

        // Each activation spends a charge. At zero the item is marked used, its label is hidden
        // and it leaves the inventory, but the object stays alive until the watcher destroys it.
        chargeCount--;
        used = chargeCount <= 0;

        itemCountLabel.enabled = !used;
        itemCountLabel.text = "x" + chargeCount.ToString();

        if (used)
        {
            GameRoot.PlayerMain.RemoveItemFromInventory(itemType);
        }
    }

    /// <summary>
    /// Polls the shared list every frame. When the list is empty it re-enables firing, then either
    /// ends or destroys the item if no charges remain.
    /// </summary>
    IEnumerator WaitForProjectileCompletion_Coroutine()
    {
        while (true)
        {
            if (projectiles.Count <= 0)
            {
                canRefire = true;

                if (chargeCount <= 0)
                {
                    Destroy(this.gameObject);
                }
                else
                {
                    yield break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Runs one projectile through four phases: climb to apex, wait for every projectile to reach
    /// its apex, strike the target, then slash.
    /// </summary>
    IEnumerator Projectile_Coroutine(
                    AnimationCurve xAnimationCurve, AnimationCurve yAnimationCurve, 
                    ProjectileData projectileData, Enemy target, int enemyCount, float delay)
    {
        Transform projectile = projectileData.projectile;
        
        // The orb, slash and glow are hidden so nothing but the trail shows during the launch
        // delay.
        TrailRenderer trailRenderer = projectile.GetComponentInChildren<TrailRenderer>();
        trailRenderer.enabled = true;

        Transform slash = Utilities.FindInChildren(projectile, "Slash");
        exSprite slashSprite = slash.GetComponent<exSprite>();
        slashSprite.enabled = false;
        
        Transform slashGlow = Utilities.FindInChildren(slash, "SlashGlow");
        exSprite slashGlowSprite = slashGlow.GetComponent<exSprite>();
        slashGlowSprite.enabled = false;

        Transform orb = Utilities.FindInChildren(projectile, "Orb");
        exSprite orbSprite = orb.GetComponent<exSprite>();
        orbSprite.enabled = false;

        Transform launch = Utilities.FindInChildren(projectile, "Launch");
        AudioSource launchAudioSource = launch.GetComponent<AudioSource>();
        

        Transform strike = Utilities.FindInChildren(projectile, "Strike");
        AudioSource strikeAudioSource = strike.GetComponent<AudioSource>();


        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        launchAudioSource.pitch = Random.Range(0.8f, 1.2f);
        launchAudioSource.Play();

        orbSprite.enabled = true;
        bool dimmingApex = false;
        float t = 0f;
        Vector3 dimmingPosition = projectile.position;
        // The loop ends once t passes timeToApex, so the last position comes from nrmT just below
        // 1. The first frame at or past 90% progress is recorded for the drift direction.
        while (t <= timeToApex)
        {
            float nrmT = t / timeToApex;
            float originalTimeDilation = timeDilation.Evaluate(nrmT);

            float x = xAnimationCurve.Evaluate(nrmT);
            float y = yAnimationCurve.Evaluate(nrmT);
            Vector3 newPosition = new Vector3(x, y, projectile.position.z);
            projectile.position = newPosition;

            if (!dimmingApex)
            {
                if (nrmT >= 0.9f)
                {
                    dimmingPosition = newPosition;
                    dimmingApex = true;
                }
            }

            yield return null;
            t += Time.deltaTime * originalTimeDilation;
        }

        // Points from the 90% point to the final climb position, so the drift continues along the
        // end of the arc. It is zero if both positions are the same.
        Vector3 moveDir = (projectile.position - dimmingPosition);
        moveDir.Normalize();

        projectileData.hasReachedApex = true;

        // Each projectile drifts every frame until all entries are flagged. The last one to arrive
        // moves one step and goes straight on to the strike.
        while (true)
        {
            bool allAtApex = true;
            foreach (ProjectileData pD in projectiles)
                if (!pD.hasReachedApex) { allAtApex = false; break; }

            projectile.position += moveDir *waitDriftSpeed*Time.deltaTime;

            if(allAtApex)
                break;
            else
                yield return null;
        }

        trailRenderer.enabled = false;

        t = 0f;
        Vector3 moveToStrikeVelocity = Vector3.zero;
        float origScaleX = orb.localScale.x;
        float origScaleY = orb.localScale.y;
        // Steers toward target.center each frame and adds to the accumulated velocity, so the path
        // curves in. The phase lasts exactly timeToStrike whether or not the projectile has
        // reached the target.
        while (t <= timeToStrike)
        {
            float nrmT = t / timeToStrike;
            Vector3 dir = target.center - projectile.position;
            Vector3 dirNormalized = dir.normalized;
            projectile.right = dirNormalized;
            moveToStrikeVelocity += Time.deltaTime * moveToStrikeAcceleration * dirNormalized;
            projectile.position += moveToStrikeVelocity * Time.deltaTime;

            orb.localScale = new Vector3(Mathf.Lerp(origScaleX, maxScaleX, nrmT), Mathf.Lerp(origScaleY, maxScaleY, nrmT), orb.localScale.z);
            
            t += Time.deltaTime;
            yield return null;
        }

        orb.gameObject.SetActive(false);
        slashSprite.enabled = true;
        slashGlowSprite.enabled = true;


        GameRoot.CameraShake.Begin();

        // The kill happens when the strike timer ends, however far the projectile actually is from
        // the target.
        GameRoot.EnemySpawnerMain.KillEnemy(target, enemyCount, Enemy.eDeathType.Normal);

        // Places the slash one orb width ahead along the orb's local X axis.
        slashSprite.transform.position = orb.transform.TransformPoint(orbSprite.width, 0f, 0f);
        Transform streaks = Utilities.FindInChildren(projectile, "Streaks");
        exSprite[] streaksSprites = streaks.GetComponentsInChildren<exSprite>();
        // The maximum is exclusive, so 4 streak sprites give 3 or 4 streaks. With no sprites no
        // streak is shown, because the index check fails.
        int numStreaks = Random.Range(streaksSprites.Length-1, streaksSprites.Length+1);
        // The first streak appears after 0.05..0.1 seconds, and each later gap is 0.7..1.3 times
        // that value.
        float streakDelay = Random.Range(0.05f, 0.1f);
        float streakDelayAccum = streakDelay;
        int currentStreakIndex = 0;


        strikeAudioSource.pitch = Random.Range(0.8f, 1.2f);
        strikeAudioSource.Play();

        t = 0f;
        origScaleX = slashSprite.transform.localScale.x;
        while (t <= slashTime)
        {
            float nrmT = t / slashTime;

            slashSprite.opacity = slashFadeOutOpacity.Evaluate(nrmT);
            slashGlowSprite.opacity = slashFadeOutOpacity.Evaluate(nrmT);
            Utilities.SetLocalScaleX(slashSprite.transform, Mathf.Lerp(origScaleX, slashMaxScaleX, slashGrowCurve.Evaluate(nrmT)));
            t += Time.deltaTime;

            if (t >= streakDelayAccum && currentStreakIndex < numStreaks)
            {
                exSprite streak = streaksSprites[currentStreakIndex++];
                // The blade tip is one slash width along the slash's local X axis. Each streak is
                // placed between 80% and 100% of the distance to the tip.
                Vector3 streakPosition = slashSprite.transform.TransformPoint(slashSprite.width, 0f, 0f);
                float distanceToTipOfBlade = (streakPosition - slashSprite.transform.position).magnitude;
                float randomDistance = Random.Range(distanceToTipOfBlade - distanceToTipOfBlade*0.2f, distanceToTipOfBlade );

                float streakAngle = Utilities.randomValueIncludeNegation * streakAngleDeviation;
                // The vertical offset scales with the angle. With the defaults, an angle of 12.5
                // gives a yMove of 5.
                float yMove = streakAngle / streakAngleDeviation * streakYDeviation;



                Vector3 newStreakPosition = slashSprite.transform.TransformPoint(new Vector3(randomDistance, yMove, 0f));
                streak.transform.position = newStreakPosition;
                Vector3 streakEulerAngles = slashSprite.transform.rotation.eulerAngles;
                streakEulerAngles.z += streakAngle;
                streak.transform.rotation = Quaternion.Euler(streakEulerAngles);
                streak.enabled = true;
                // Passing the current slash time gives the streak only the time left in the slash.
                StartCoroutine(Streak_Coroutine(streak, t));
                streakDelayAccum += streakDelay * Random.Range(0.7f, 1.3f);
            }

            yield return null;
        }

        // Removing the entry is what lets the completion watcher see the volley end.
        projectiles.Remove(projectileData);
        Destroy(projectile.gameObject);
    }

    IEnumerator Streak_Coroutine(exSprite streak, float currentTime)
    {
        // If the slash time has already run out, the loop never runs and the streak keeps its
        // scale and opacity.
        float timeRemaining = slashTime - currentTime;
        float t = 0f;
        float startingScaleX = streak.transform.localScale.x;

        while(t < timeRemaining)
        {
            float nrmT = t / timeRemaining;
            streak.opacity = streakOpacity.Evaluate(nrmT);
            Utilities.SetLocalScaleX(streak.transform, Mathf.Lerp(startingScaleX, streakMaxScaleX,
                slashGrowCurve.Evaluate(nrmT)));

            yield return null;
            t += Time.deltaTime;
        }
    }

    /// <summary>
    /// Shows the remaining charge count whenever the inventory button is enabled, if the item has a
    /// label.
    /// </summary>
    public override void OnButtonEnabled(InventoryButtonController button)
    {
        if (itemCountLabel != null)
        {
            itemCountLabel.enabled = true;
            itemCountLabel.text = "x" + chargeCount.ToString();
        }
    }
}
