/*
 * Plays the player's shield effect from start to finish: a grow-in of the shield, shimmer and
 * blowoutPreventer sprites, a shimmer animation repeated while GameRoot.PlayerMain.IsShielded
 * stays true, then a break sequence with sound, screen shake, pop particles and an expanding
 * shockwave. Awake records base scales and alphas that the forming and popping steps multiply. Run
 * reactivates the object, stops any coroutine in progress and starts Run_Coroutine from the
 * beginning. IsRunning reports true from the start of a run until its final half-second wait ends,
 * after which the object deactivates unless DEBUG is set.
 */
using UnityEngine;
using System.Collections;

public class ItemEffectShield : MonoBehaviour
{
    public ItemShield shieldItem;

    public exSprite shield;
    public exSprite shimmer;
    public exSprite shockwave;
    public exSprite blowoutPreventer;

    public ParticleSystem sparkles;
    public ParticleSystem pop;

    /// <summary>
    /// Curve times are seconds, because Run_Coroutine evaluates these curves at the elapsed time
    /// directly rather than at a 0–1 fraction.
    /// </summary>
    public AnimationCurve formingAlphaCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f));
    public AnimationCurve formingScaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f));

    public AnimationCurve shockwaveScaleCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 10f));
    public AnimationCurve poppingAlphaCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.2f, 0f));
    public AnimationCurve poppingScaleCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.2f, 1.3f));
    public float shimmerWait = 2f;

    public AudioSource formSound;
    public AudioSource breakSound;

    /// <summary>
    /// Captured once in Awake; forming multiplies the shield, shimmer and blowout scales by
    /// formingScaleCurve, and popping multiplies the shield scale by poppingScaleCurve.
    /// </summary>
    private float baseShieldScale;
    private float baseShimmerScale;
    private float baseShimmerAlpha;
    private float baseBlowoutScale;
    private float baseBlowoutAlpha;

    private bool running = false;

    public bool DEBUG;

    // ---- Built-ins
    // Use this for initialization
    void Awake()
    {
        if (!DEBUG)
        {
            gameObject.SetActive(false);
        }

        // Only the x component is kept, and the forming and popping steps pass it to
        // SetUniformLocalScale.
        baseShieldScale = shield.transform.localScale.x;
        baseShimmerScale = shimmer.transform.localScale.x;
        baseShimmerAlpha = shimmer.opacity;

        baseBlowoutScale = blowoutPreventer.transform.localScale.x;
        baseBlowoutAlpha = blowoutPreventer.opacity;
    }

    // ---- Top-level coroutines
    public void Run()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(Run_Coroutine());
    }

    IEnumerator Run_Coroutine()
    {
        running = true;
        
        // -- Turn on appropriate visible object(s)
        shield.enabled = true;
        shimmer.enabled = true;
        blowoutPreventer.enabled = true;

        shockwave.enabled = false;

        sparkles.Play();

        pop.Stop(true);
        pop.Clear(true);

        // -- Animate forming...
        float formingDuration = Mathf.Max(formingAlphaCurve.GetDuration(), formingScaleCurve.GetDuration());

        formSound.Play();

        // The loop makes one last pass with t clamped to formingDuration, so the final curve
        // values are always applied. With the default curves, formingDuration is 0.5: opacity
        // reaches 1 at 0.3s and scale reaches the base at 0.5s.
        float t = 0f;
        bool formed = false;
        while (!formed)
        {
            // The last pass applies the curves at the forming duration itself.
            formed = t >= formingDuration;
            t = Mathf.Clamp(t, 0f, formingDuration);
            float opacity = formingAlphaCurve.Evaluate(t);
            shield.opacity = opacity;

            blowoutPreventer.opacity = opacity * baseBlowoutAlpha;
            shimmer.opacity = opacity * baseShimmerAlpha;
            shield.transform.SetUniformLocalScale(baseShieldScale * formingScaleCurve.Evaluate(t));
            shimmer.transform.SetUniformLocalScale(baseShimmerScale * formingScaleCurve.Evaluate(t));
            blowoutPreventer.transform.SetUniformLocalScale(baseBlowoutScale * formingScaleCurve.Evaluate(t));

            yield return null;
            t += Time.deltaTime;
        }

        // -- Shimmer every 2 sec...
        float shimmerCountdown = 0f;

        // shimmerCountdown starts at zero, so the first shimmer plays on the first pass.
        while (GameRoot.PlayerMain.IsShielded)
        {
            shimmerCountdown -= Time.deltaTime;
            if (shimmerCountdown <= 0f)
            {
                shimmer.enabled = true;
                shimmer.spanim.PlayDefault();
                // The countdown resets before the wait below, and no time is subtracted during
                // that wait, so the next shimmer starts shimmerWait seconds after this one ends.
                shimmerCountdown = shimmerWait;

                // This wait also stops as soon as the shield drops, so the break sequence is never
                // held back by a shimmer in progress.
                while (GameRoot.PlayerMain.IsShielded && shimmer.spanim.IsPlaying(string.Empty))
                {
                    yield return null;
                }

                shimmer.enabled = false;
            }

            yield return null;
        }

        // -- Poof!!
        // Pop sound here
        breakSound.Play();

        // Shake screen
        GameRoot.CameraShake.Begin(0.2f, 12f, 500f);

        // Turn on special pop sparkles and leave them there to fall off.
        pop.Play(true);

        sparkles.Stop();
        shimmer.enabled = false;
        blowoutPreventer.enabled = false;

        // Play the expanding ring?
        shockwave.enabled = true;

        t = 0f;
        float shockwaveDuration = shockwaveScaleCurve.GetDuration();
        // Unlike the forming loop, this loop makes no final pass at the full duration; the two
        // sprites are switched off right after it ends.
        while (t < shockwaveDuration)
        {
            t = Mathf.Clamp(t, 0f, shockwaveDuration);
            // With the default curve, the duration is 0.5s, so at t = 0.25 pct is 0.5 and the
            // shockwave opacity is 0.5.
            float pct = t / shockwaveDuration;

            // Play around with fade here for pistons, colors...
            shockwave.opacity = 1f - pct;
            shockwave.transform.SetUniformLocalScale(shockwaveScaleCurve.Evaluate(t));

            float opacity = poppingAlphaCurve.Evaluate(t);
            // Once the shield is disabled, it stays disabled even if the curve rises again. With
            // the default popping curve, it hides at 0.2s while the shockwave runs on to 0.5s.
            if (opacity > 0f && shield.enabled)
            {
                shield.opacity = opacity;
            }
            else
            {
                shield.enabled = false;
            }
            shield.transform.SetUniformLocalScale(baseShieldScale * poppingScaleCurve.Evaluate(t));

            yield return null;
            t += Time.deltaTime;
        }

        shield.enabled = false;
        shockwave.enabled = false;

        // Wait for pop to finish...
        while (pop.isPlaying)
        {
            yield return null;
        }

        pop.Stop(true);
        pop.Clear(true);

        yield return new WaitForSeconds(0.5f);
        
        // running is cleared before deactivation, so IsRunning is already false when the object
        // turns off.
        running = false;
        gameObject.SetActive(false);
        // In DEBUG mode the object is switched back on, matching Awake, which also leaves it
        // active.
        if (DEBUG)
        {
            gameObject.SetActive(true);
        }
    }

    // ---- Utilities/interface
    public bool IsRunning()
    {
        return running;
    }

    // Some times the sparkles show up when the game is paused, and you don't want them there.
    public void ClearSparkles()
    {
        // Removes the sparkle particles already on screen.
        sparkles.Clear();
    }
}
