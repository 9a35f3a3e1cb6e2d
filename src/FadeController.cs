/*
 * Fades a full-screen exSprite overlay, either its opacity or its RGB colour, with one coroutine
 * at a time. Each public fade stores its target, duration and time source in shared fields, stops
 * any running fade and starts its own, so a new fade always replaces the old one. Awake records
 * the starting position and makes the overlay transparent. The static helpers act on every
 * FadeController in the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GameUI/FadeController")]
public class FadeController : MonoBehaviour
{
    exSprite sprite;

    bool _isFading = false;
    public bool isFading { get { return _isFading; } }

    Vector3 originalPosition;

    float targetOpacity;
    float time;
    float startOpacity;
    bool useRealTime;
    public float currentOpacity { get { return sprite.opacity; } }

    Color targetColor;
    Color startColor;

    void Awake()
    {
        originalPosition = transform.position;
        sprite = GetComponent<exSprite>();
        ChangeOpacity(0);
        sprite.customSize = true;
    }

    void ChangeOpacity(float opacity)
    {
        if (sprite != null)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, opacity);
        }
    }
    
    
    #region Opacity Functions
    public void Fade(float inTargetOpacity, float inTime, bool inUseRealTime)
    {
        targetOpacity = inTargetOpacity;
        time = inTime;
        useRealTime = inUseRealTime;

        startOpacity = sprite.color.a;

        // Sizing the sprite to 1.5 times the screen keeps the overlay covering the whole view.
        sprite.width = Screen.width * 1.5f;
        sprite.height = Screen.height * 1.5f;

        // Stopping here also cancels a FadeColor in progress, since both kinds of fade share the
        // time and useRealTime fields.
        StopAllCoroutines();
        StartCoroutine(Fade_Coroutine());
    }
    
    // Public method to change sprite's color but keep current opacity.
    public void ChangeColor(Color color)
    {
        if (sprite != null)
        {
            sprite.color = new Color(color.r, color.g, color.b, sprite.color.a);
        }
    }
    

    public void Fade(float inTargetOpacity, float inTime)
    {
        Fade(inTargetOpacity, inTime, false);
    }

    IEnumerator Fade_Coroutine()
    {
        _isFading = true;

        sprite.enabled = true;

        float rt = Time.realtimeSinceStartup;
        float t = 0;

        float delta = targetOpacity - startOpacity;

        // The fade is linear over time: going from 0 to 1 in 0.5 s, the opacity is 0.5 at t =
        // 0.25. The loop ends once t passes time, and the final write lands exactly on the target.
        while (t <= time)
        {
            float pct = Mathf.Clamp01(t / time);

            ChangeOpacity(startOpacity + (delta * pct));

            // In real-time mode t advances by wall-clock time between frames, so the fade still
            // runs when Time.timeScale is 0; otherwise it follows scaled deltaTime.
            t += useRealTime ? Time.realtimeSinceStartup - rt : Time.deltaTime;
            rt = Time.realtimeSinceStartup;

            yield return null;
        }

        ChangeOpacity(targetOpacity);
        _isFading = false;
    }
    #endregion

    #region Color Functions
    public void FadeColor(Color inTargetColor, float inTime)
    {
        FadeColor(inTargetColor, inTime, false);
    }
    
    public void FadeColor(Color inTargetColor, float inTime, bool inUseRealTime)
    {
        targetColor = inTargetColor;
        time = inTime;
        useRealTime = inUseRealTime;
        startColor = sprite.color;

        sprite.width = Screen.width * 1.5f;
        sprite.height = Screen.height * 1.5f;

        StopAllCoroutines();
        StartCoroutine(FadeColor_Coroutine());
    }

    IEnumerator FadeColor_Coroutine()
    {
        _isFading = true;

        sprite.enabled = true;

        float rt = Time.realtimeSinceStartup;
        float t = 0;

        while (t <= time)
        {
            float pct = Mathf.Clamp01(t / time);
            // Color.Lerp blends alpha too, but ChangeColor keeps the sprite's current alpha, so
            // only RGB changes here.
            Color newColor = Color.Lerp(startColor, targetColor, pct);

            ChangeColor(newColor);

            t += useRealTime ? Time.realtimeSinceStartup - rt : Time.deltaTime;
            rt = Time.realtimeSinceStartup;

            yield return null;
        }

        ChangeColor(targetColor);
        _isFading = false;
    }
    #endregion

    public static void HideAll()
    {
        FadeController[] faders = FindObjectsOfType(typeof(FadeController)) as FadeController[];
        foreach (var fader in faders)
        {
            // Sets opacity straight to 0 without stopping a running fade, which goes on writing
            // its own value on later frames.
            fader.ChangeOpacity(0);
        }
    }
    
    // This is for a weird sprite leak bug that can happen
    public static void ResetPositions()
    {
        FadeController[] faders = FindObjectsOfType(typeof(FadeController)) as FadeController[];
        
        foreach(var fader in faders)
        {
            fader.ResetPosition();
        }

    }
    
    void ResetPosition()
    {
        // Restores the world position recorded in Awake.
        transform.position = originalPosition;
    }
}
