using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives the whole rainbow beam item: beam forming, background darkening, enemy slowdown, hold,
/// outro fade and killing whatever enemies are left. Run() is the only entry point.
/// </summary>
public class ItemEffectRainbowBeam : MonoBehaviour
{
    // ---- Publics...
    // -- Visible components
    public exSprite innerBeamBase;
    public exSprite innerBeamStretch;
    public exSprite outerBeamBase;
    public exSprite outerBeamStretch;
    public exSprite edgeShimmerTop;
    public exSprite edgeShimmerBottom;
    public exSprite wrapEffect;
    public exSprite glowBall;

    public ParticleSystem dashSparkle;
    public ParticleSystem longSparkle;
    public ParticleSystem crescent;
    public ParticleSystem yellowLine;

    // -- Timing/Animation data
    public AnimationCurve formingInnerAlphaCurve;
    public AnimationCurve formingInnerScaleYCurve;
    public AnimationCurve formingOuterAlphaCurve;
    public AnimationCurve formingOuterScaleYCurve;

    public AnimationCurve formingTimeScale;

    public AnimationCurve outroTimeScale;

    public AnimationCurve outerBeamUndulate;

    public AudioSource rainbowHum;

    public GradientEffect.GradientEffectOptions effectGradientOptions;
    public float colorCyclePeriod;
    public Color[] gradientCycleColors;

    // ---- Try not to change these when you're editing prefabs!!!
    public float beamHorizontalGrowthRate = 100f;

    public float timeOutroSlowDown = 0.5f;
    public float timeOutroFade = 0.5f;
    public float timeInnerForming = 0.33f;
    public float timeOuterForming = 0.33f;
    public float timeExtrasFadeIn = 0.1f;
    public float timeHoldFull = 3f;
    /// <summary>
    /// Restore waits on fade.isFading, so this value sets how long the return to normal lasts.
    /// </summary>
    public float timeRestore = 0.2f; // Don't make this less than 0.2s unless there's a way to override the hard-coded fade time in FadeController

    public float undulateFactor = 0.1f;
    
    public float extraFadeTimeWait = 0.2f;

    // ---- Privates...
    // Initially-assigned values
    float innerBeamBaseScaleY, innerBeamStretchScaleY;
    float innerBeamBaseAlpha, innerBeamStretchAlpha;
    float outerBeamBaseScaleY, outerBeamStretchScaleY;
    float outerBeamBaseAlpha, outerBeamStretchAlpha;
    
    bool running = false;

    // What the run changes, saved only when it starts from rest, so a run started again before its
    // end still puts back the state from before the effect.
    Vector2 innerBeamBaseScale, innerBeamStretchScale, outerBeamBaseScale, outerBeamStretchScale;
    Vector3 originalFadePosition, propPos0, propPos1;
    Color startColor;

    public bool DEBUG;


    // ---- Built-ins
    // Use this for initialization
    void Awake()
    {
        // Store inspector values
        innerBeamBaseScaleY = innerBeamBase.scale.y;
        innerBeamStretchScaleY = innerBeamStretch.scale.y;
        innerBeamBaseAlpha = innerBeamBase.opacity;
        innerBeamStretchAlpha = innerBeamStretch.opacity;

        outerBeamBaseScaleY = outerBeamBase.scale.y;
        outerBeamStretchScaleY = outerBeamStretch.scale.y;
        outerBeamBaseAlpha = outerBeamBase.opacity;
        outerBeamStretchAlpha = outerBeamStretch.opacity;

        // Pre-set
        innerBeamStretch.customSize = true;
        outerBeamStretch.customSize = true;

        if (!DEBUG)
        {
            // The object stays hidden until Run() turns it on, except with DEBUG set so the prefab
            // can be seen in the scene.
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
    }


    // ---- Top-level coroutines
    // The top-level way to call this - nicely sets everything into motion,
    // and doesn't hangle you a timing headache.
    public void Run()
    {
        gameObject.SetActive(true);
        // Stopping first means a second Run() restarts the sequence instead of stacking two copies
        // that fight over the same sprites and fade.
        StopAllCoroutines();
        StartCoroutine(Run_Coroutine());
    }

    // The main beam activation.  This is a fairly long coroutine, because it includes the
    // entirety of the item effect, start to finish.
    IEnumerator Run_Coroutine()
    {
        bool restarted = running;
        running = true;
        innerBeamBase.enabled = true;
        outerBeamBase.enabled = true;
        innerBeamStretch.enabled = true;
        outerBeamStretch.enabled = true;
        edgeShimmerTop.enabled = false;
        edgeShimmerBottom.enabled = false;
        wrapEffect.enabled = false;
        glowBall.enabled = true;

        // -- Prelim for wraps of elements...
        if (!restarted)
        {
            innerBeamBaseScale = innerBeamBase.scale;
            innerBeamStretchScale = innerBeamStretch.scale;
            outerBeamBaseScale = outerBeamBase.scale;
            outerBeamStretchScale = outerBeamStretch.scale;
            startColor = GameRoot.PlayerMain.TrueColor;
        }

        // -- Darken background...
        BackgroundManager bgManager = FindObjectOfType(typeof(BackgroundManager)) as BackgroundManager;

        FadeController fade = FindObjectOfType(typeof(FadeController)) as FadeController;
        // FindObjectOfType returns null when no FadeController exists, and this line and the fade
        // waits further down assume one is present.
        fade.Fade(0.8f, 0.2f, true);
        fade.ChangeColor(Color.black);
        
        // -- Move fade in front of background props so props aren't effected:
        if (!restarted)
        {
            originalFadePosition = fade.transform.position;
        }
        Vector3 newFadePosition = fade.transform.position;
        // The fade is pushed back to z 85 and the Mist and Snow props go one unit further back, so
        // the darkening covers them too. Their old z values are saved here and put back at the
        // end.
        newFadePosition.z = 85f;
        fade.transform.position = newFadePosition;

        Transform prop0 = null;
        Transform prop1 = null;

        GameObject props = GameRoot.BackgroundManager.instantiatedProps;
        if (props != null)
        {
            prop0 = Utilities.FindInChildren(props.transform, "Mist");
            prop1 = Utilities.FindInChildren(props.transform, "Snow");

            if (prop0 != null && !restarted)
            {
                propPos0 = prop0.position;
                Utilities.SetZ(prop0, newFadePosition.z + 1f);
            }

            if (prop1 != null && !restarted)
            {
                propPos1 = prop1.position;
                Utilities.SetZ(prop1, newFadePosition.z + 1f);
            }
        }

        // -- Play hum...
        rainbowHum.Play();

        // -- Start descending beam...
        StartCoroutine(ManagerOuterBeam_Coroutine());

        // -- Animate things!
        float t = -Time.deltaTime;
        while (t < timeInnerForming)
        {
            t += Time.deltaTime;

            float nrmT = Mathf.Clamp(t, 0f, timeInnerForming) / timeInnerForming;
            float alphaPct = formingInnerAlphaCurve.Evaluate(nrmT);
            innerBeamBase.opacity = innerBeamBaseAlpha * alphaPct;
            innerBeamStretch.opacity = innerBeamStretchAlpha * alphaPct;
            glowBall.opacity = innerBeamBaseAlpha * alphaPct;

            // Just modify the size directly for now...
            innerBeamBase.scale = new Vector2(innerBeamBase.scale.x, innerBeamBaseScaleY * formingInnerScaleYCurve.Evaluate(nrmT));
            // Only the stretch sprites widen, by beamHorizontalGrowthRate units per second. They
            // are never shrunk back until the saved scales are restored after the fade.
            innerBeamStretch.scale = new Vector2(innerBeamStretch.scale.x + beamHorizontalGrowthRate * Time.deltaTime, innerBeamStretchScaleY * formingInnerScaleYCurve.Evaluate(nrmT));
            outerBeamStretch.scale = new Vector2(outerBeamStretch.scale.x + beamHorizontalGrowthRate * Time.deltaTime, outerBeamStretch.scale.y);

            // Unlike nrmT this ratio is not clamped, so on the last frame it can be slightly above
            // 1. The curve's end value is what stays in effect during the hold.
            GameRoot.EnemySpawnerMain.ApplyItemSpeedAndSpawnFactor(formingTimeScale.Evaluate(t / timeInnerForming));

            yield return null;
        }

        // -- Change player shine color
        // We may have to save off the initial color and restore it when we're done.
        GradientEffect gradientEffect = GameRoot.PlayerMain.GetComponentInChildren<GradientEffect>();
        gradientEffect.gradientOptions = effectGradientOptions;

        // Started by name because StopCoroutine(string) can only stop a coroutine that was started
        // with the same string.
        StartCoroutine("ChangePlayerColor_Coroutine");

        // -- Apply continuous screen shake
        GameRoot.CameraShake.Begin(-1f, GameRoot.CameraShake.defaultMagnitude, GameRoot.CameraShake.defaultStrength);

        // -- Enable/start sparkle effect (it's persistent, so it will only be turned on during item gameplay, and not
        //    during start/end.
        if (dashSparkle)
        {
            dashSparkle.Play();
        }

        if (longSparkle)
        {
            longSparkle.Play();
        }

        if (crescent)
        {
            crescent.Play();
        }

        if (yellowLine)
        {
            yellowLine.Play();
        }

        // -- Turn on shimmers
        edgeShimmerTop.enabled = true;
        edgeShimmerBottom.enabled = true;
        wrapEffect.enabled = true;

        edgeShimmerTop.opacity = 0f;
        edgeShimmerBottom.opacity = 0f;
        wrapEffect.opacity = 0f;

        t = -Time.deltaTime;
        while (t <= timeExtrasFadeIn)
        {
            t += Time.deltaTime;

            // The clamp uses timeInnerForming but the divisor is timeExtrasFadeIn. With the
            // defaults of 0.33 and 0.1, t reaches 0.1 and opacity reaches 1 before the clamp
            // matters, and Lerp caps it there.
            float opacity = Mathf.Lerp(0f, 1f, Mathf.Clamp(t, 0f, timeInnerForming) / timeExtrasFadeIn);
            edgeShimmerTop.opacity = opacity;
            edgeShimmerBottom.opacity = opacity;
            wrapEffect.opacity = opacity;

            yield return null;
        }

        t = -Time.deltaTime;
        // The hold ends early once no enemies are left alive. It keeps going while the spawner is
        // missing, until timeHoldFull runs out.
        while (t <= timeHoldFull && (GameRoot.EnemySpawnerMain == null || GameRoot.EnemySpawnerMain.living.Count > 0))
        {
            t += Time.deltaTime;

            yield return null;
        }

        // -- Stop sparkles and "store" them to the side.
        if (dashSparkle)
        {
            dashSparkle.Stop();
        }

        if (longSparkle)
        {
            longSparkle.Stop();
        }

        if (crescent)
        {
            crescent.Stop();
        }

        if (yellowLine)
        {
            yellowLine.Stop();
        }

        // -- Outro: slow down time...
        t = -Time.deltaTime;
        while (t <= timeOutroSlowDown)
        {
            t += Time.deltaTime;

            // The outro curve takes the slowdown back over timeOutroSlowDown seconds. Its last
            // value is the speed factor left in place afterwards.
            GameRoot.EnemySpawnerMain.ApplyItemSpeedAndSpawnFactor(outroTimeScale.Evaluate(Mathf.Clamp(t, 0f, timeOutroSlowDown) / timeOutroSlowDown));

            yield return null;
        }

        // -- Take everything off screen!
        // This actually starts the end-stage of fading the "dazzling light" to white and beginning to fade out:
        StopCoroutine("ChangePlayerColor_Coroutine");

        Color c = Color.white;
        c.a = 0.8f;
        fade.FadeColor(c, timeOutroFade, true);

        // Wait for that effect to finish...
        while (fade.isFading)
        {
            yield return null;
        }

        t = 0f;
        while (t < extraFadeTimeWait)
        {
            t += Time.deltaTime;
            yield return null;
        }

        // -- Reset - this isn't really necessary - it's just nice for the prefab and "reuse"
        innerBeamBase.scale = innerBeamBaseScale;
        innerBeamStretch.scale = innerBeamStretchScale;
        outerBeamBase.scale = outerBeamBaseScale;
        outerBeamStretch.scale = outerBeamStretchScale;

        innerBeamBase.enabled = false;
        outerBeamBase.enabled = false;
        innerBeamStretch.enabled = false;
        outerBeamStretch.enabled = false;
        edgeShimmerTop.enabled = false;
        edgeShimmerBottom.enabled = false;
        wrapEffect.enabled = false;
        glowBall.enabled = false;

        // -- Remainign enemies do the "die" animation and go OOB
        if (GameRoot.EnemySpawnerMain != null)
        {
            // A copy is needed because KillEnemy may change the living list during the loop.
            List<Enemy> remainingEnemies = new List<Enemy>(GameRoot.EnemySpawnerMain.living);
            remainingEnemies.Sort(delegate(Enemy x, Enemy y) {
                // Casting each x to int before subtracting keeps the comparison result an int. It
                // also means enemies less than one unit apart count as equal.
                return (int)x.transform.position.x - (int)y.transform.position.x;
            });

            for (int i = 0; i < remainingEnemies.Count; ++i)
            {
                // Deaths are spread left to right across at most 0.2 s. With fewer than five
                // enemies the spread shrinks. For example, 3 enemies get waits of 0, 0.06 and 0.12
                // s. Max(1, ...) keeps a single enemy from dividing by zero.
                remainingEnemies[i].SetDeathWait(0.2f * Mathf.Min(1f, 0.2f * remainingEnemies.Count) * i / Mathf.Max(1, remainingEnemies.Count - 1));
                GameRoot.EnemySpawnerMain.KillEnemy(remainingEnemies[i], remainingEnemies.Count, Enemy.eDeathType.Normal);
            }
        }

        GameRoot.PlayerMain.TrueColor = startColor;
        gradientEffect.gradientOptions = new GradientEffect.GradientEffectOptions();

        fade.Fade(0f, timeRestore, true);

        while (fade.isFading)
        {
            yield return null;
        }

        GameRoot.CameraShake.Stop();

        fade.ChangeColor(Color.black);
        fade.transform.position = originalFadePosition;

        if (prop0 != null)
        {
            Utilities.SetZ(prop0, propPos0.z);
        }

        if (prop1 != null)
        {
            Utilities.SetZ(prop1, propPos1.z);
        }
        
        // -- Restore game
        foreach (Enemy enemy in GameRoot.EnemySpawnerMain.living) {
            enemy.spriteAnimation.timeScale = 1f;
        }

        // -- Remove item
        if (GameRoot.PlayerMain.activeItem is ItemRainbowBeam && GameRoot.HUD != null)
        {
            GameRoot.PlayerMain.activeItem = null;
        }

        // -- Waiting for sound to fad out...
        while (rainbowHum.isPlaying && !rainbowHum.loop)
        {
            yield return null;
        }

        // Under DEBUG the object is left active so the effect can be run again in the editor.
        gameObject.SetActive(DEBUG);

        running = false;
    }

    IEnumerator ManagerOuterBeam_Coroutine()
    {
        float t = 0f;
        while (t <= timeOuterForming)
        {
            // Clamping happens before use and deltaTime is added after the yield, so the curves
            // run exactly from 0 to 1 without going past the end.
            t = Mathf.Clamp(t, 0f, timeOuterForming);
            float nrmT = t / timeOuterForming;

            outerBeamBase.scale = new Vector2(outerBeamBase.scale.x, outerBeamBaseScaleY * formingOuterScaleYCurve.Evaluate(nrmT));

            float alphaPct = formingOuterAlphaCurve.Evaluate(nrmT);
            outerBeamBase.opacity = outerBeamBaseAlpha * alphaPct;
            outerBeamStretch.opacity = outerBeamStretchAlpha * alphaPct;
            outerBeamStretch.scale = new Vector2(outerBeamStretch.scale.x, outerBeamStretchScaleY * formingOuterScaleYCurve.Evaluate(nrmT));

            yield return null;
            t += Time.deltaTime;
        }

        float baseScaleBase = outerBeamBaseScaleY * formingOuterScaleYCurve.Evaluate(1f);
        float baseScaleStretch = outerBeamStretchScaleY * formingOuterScaleYCurve.Evaluate(1f);

        t = 0f;
        // This loop never ends by itself. It stops only when Run() calls StopAllCoroutines or the
        // object is deactivated.
        while (true)
        {
            outerBeamBase.scale = new Vector2(outerBeamBase.scale.x, baseScaleBase + undulateFactor * outerBeamUndulate.Evaluate(t));
            outerBeamStretch.scale = new Vector2(outerBeamStretch.scale.x, baseScaleStretch + undulateFactor * outerBeamUndulate.Evaluate(t));

            t += Time.deltaTime;
            yield return null;
        }
    }


    // ---- Additional coroutines
    IEnumerator ChangePlayerColor_Coroutine()
    {
        // An empty gradientCycleColors array makes the foreach do nothing, so this loop would spin
        // forever inside one frame and never yield.
        while (true) // Infinite loop - managed elsewhere
        {
            foreach (Color color in gradientCycleColors)
            {
                GameRoot.PlayerMain.TrueColor = color;

                float t = 0f;
                while (t < colorCyclePeriod)
                {
                    t += Time.deltaTime;
                    yield return null;
                }
            }
        }
    }


    // ---- Utilities/interface
    // One thing that could help here - a function to zero out the time icon, then start the countdown over.
    // We probably won't need this, because certain abilities that could do this would be disabled when
    // it's on cooldown, but we'll see.
    public void CancelTimeRequest()
    {
        // I don't think anything in here is quite as easy as it seems it should be.  You can't easily "reset"
        // a coroutine or force it to look like it starts over.
    }

    public bool IsRunning()
    {
        // Counts as running only while the rainbow beam is still the player's active item, which
        // the run clears near its end.
        return running && GameRoot.PlayerMain.activeItem is ItemRainbowBeam;
    }
}
