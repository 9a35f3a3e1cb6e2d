using UnityEngine;
using System.Collections;

// This component makes a number that is proportional to an integer value jelly back
// and forth and change colors if needed once the number changes.
public class MultiplierJuicer : MonoBehaviour
{
    #region fields
    public float scaleFactor;                   // Scaling factor for growth
    public float effectDuration;                // Lengh of growth animation
    public float colorCyclePeriod;              // Time over which a complete color cycle should occur
    public float undulatePeriod;                // Time over which a complete number undulation should occur
    public float undulateScaleFactor;           // Scaling facto for undulation amount
    public Color[] colors;                      // List of colors to cycle between
    public bool changeColors = true;            // If true, this jiucer will affect colors, If false, this juicer only affects scale
    
    private bool pendingUpdate;                 // Queued up update flag for when this GameObject wakes up
    private int colorIndex;                     // Index of color we're currently using
    private int currentMultiplier;              // Current number we've been given
    private Vector3 originalScale;              // Scale we're annimating back to
    private Vector3 currentScale;               // Current scale of the label once annimation completes
    private Vector3 originalRotation;           // Original rotation of the label
    private UIWidget widget;                    // Thing we're going to change colors on
    private bool doneWithPop;
    public int poppingMaxOut = 10;              // The maximum number that will growher with each abbreviation increase.
    #endregion

    #region mono functions
    void Awake() 
    {
        doneWithPop = false;
        
        // get things set up
        originalScale = currentScale = transform.localScale;

        // store and lock-in the original rotation
        originalRotation = transform.rotation.eulerAngles;
        widget = GetComponent<UIWidget>();

        GameRoot.PausePanel.OnPauseStateChange += OnPauseStateChange;
    }

    void OnDestroy()
    {
        GameRoot.PausePanel.OnPauseStateChange -= OnPauseStateChange;
    }
    #endregion

    #region private
    public void UpdateMultiplier (int multiplier)
    {
        // Just so no errors are thrown if the widget isn't there.
		if (widget == null) {
			return;
		}
        // Stop anything in progress
        StopAllCoroutines();
		// StopAllCoroutines can cut a jitter off mid-swing, so the rotation is put back and its
		// tween ended there before anything new starts.
		transform.rotation = Quaternion.Euler(originalRotation);
		TweenRotation.Begin(widget.gameObject, 0f, transform.localRotation);

		// if we have a multiplier, we go to level up mode
		if (multiplier >= 2)		
		{ 
			// we activate the effect if we're in the scene and we're not sleeping
			if (gameObject.activeInHierarchy == false) {
				// Coroutines cannot start on an inactive object, so the update is deferred until
				// OnEnable replays it with the stored multiplier.
				pendingUpdate = true;
			} else {
				// jumping in
				widget.transform.localScale = currentScale;	
				
				// Jitter runs alongside the pop
				StartCoroutine(Jitter_Coroutine(2,effectDuration,5.0f));

                // Pop records where it settles in currentScale and then sets doneWithPop, so
                // Update starts the undulation only after the pop has finished.
                StartCoroutine(Pop_Coroutine(multiplier));

                // start color cycle, which will handle ease-in / -out
                if (changeColors)
                {
                    StartCoroutine(FlashColors(multiplier));
                }
			}
		}
		else 	// we don't have a mutliplier so reset
		{
			// Below 2 the label snaps back to its original size, where a pop or swell cut off
			// midway is ended too, and the colour cycle restarts from the first colour.
			widget.transform.localScale = currentScale = originalScale;	
			TweenScale.Begin(widget.gameObject, 0f, originalScale);
			colorIndex = 0;
		}
		
		// store current multiplier
		currentMultiplier = multiplier;
	}
		
	void OnEnable()
	{
		if (pendingUpdate) {
			// This runs before pendingUpdate is cleared, and the object is active by now, so the
			// call starts the effects instead of deferring again.
			UpdateMultiplier(currentMultiplier);
			pendingUpdate = false;
		}
	}

    void Update()
    {
        if( doneWithPop )
        {
            // Undulation loops forever once started. It ends only when StopAllCoroutines runs on
            // the next multiplier change.
            StartCoroutine(Undulate_Coroutine());
            doneWithPop = false;
        }
    }

    private void OnPauseStateChange(bool isPaused)
    {
        UITweener[] tweens = GetComponentsInChildren<UITweener>();
        foreach ( UITweener tween in tweens)
        {
            // Paused tweens are disabled rather than stopped, so they resume from the same point
            // when play continues.
            tween.enabled = !isPaused;
        }
    }
    #endregion

    #region coroutines
    IEnumerator Undulate_Coroutine()
    {
        while (true)
        {
            // A disabled component still runs its coroutines, so each loop waits here while
            // paused.
            if (!enabled)
            {
                yield return null;
                continue;
            }

            TweenScale ts = UITweener.Begin<TweenScale>(widget.gameObject, undulatePeriod * 0.5f);
            ts.method = UITweener.Method.Linear;
            ts.from = widget.transform.localScale;
            ts.to = widget.transform.localScale * undulateScaleFactor;
            while (ts.tweenFactor < 1.0f)
            {
                yield return null;
            }

            ts = UITweener.Begin<TweenScale>(widget.gameObject, undulatePeriod * 0.5f);
            ts.method = UITweener.Method.EaseInOut;
            ts.from = widget.transform.localScale;
            // The swell goes back to currentScale, the size the last pop settled at, so repeated
            // swells cannot creep in size.
            ts.to = currentScale;
            while (ts.tweenFactor < 1.0f)
            {
                yield return null;
            }
        }

    }

    IEnumerator Pop_Coroutine(int multiplier)
    {
        // For moving relatively from where the score is to the given scale factor.
        float percentOfOriginalScale = widget.transform.localScale.magnitude / originalScale.magnitude;
        // Half of the extra growth is kept after each pop. With scaleFactor 1.5 that adds 0.25 of
        // the original scale, so the label settles larger each time the multiplier rises.
        float persistentScale = (scaleFactor - 1.0f) * 0.5f;

        // Determine what scale to return to (either the original for one abbr, or the current scale minus what was needed for the pop
        Vector3 returnScale = multiplier != currentMultiplier && multiplier < poppingMaxOut? originalScale * (percentOfOriginalScale + persistentScale): transform.localScale;

        // begin the scaling up
        TweenScale ts = UITweener.Begin<TweenScale>(widget.gameObject, effectDuration * 0.5f);
        ts.method = UITweener.Method.Linear;
        ts.from = widget.transform.localScale;
        ts.to = widget.transform.localScale * scaleFactor;
        while (ts.tweenFactor < 1.0f)
        {
            // Each wait is one frame. The loop exits once the tween reaches its end factor of 1.
            yield return new WaitForEndOfFrame();
        }

        // begin the scaling back to the standard scale
        ts = UITweener.Begin<TweenScale>(widget.gameObject, effectDuration * 0.5f);
        ts.method = UITweener.Method.EaseInOut;
        ts.from = widget.transform.localScale;
        ts.to = returnScale;
        while (ts.tweenFactor < 1.0f)
        {
            yield return new WaitForEndOfFrame();
        }
        // Later pops and undulations use this as the resting size.
        currentScale = returnScale;
        doneWithPop = true;

    }

    // Rotates the widget back and forth a number of times.
    IEnumerator Jitter_Coroutine(int count, float duration, float angle)
    {
        // Lots of temp variables
        TweenRotation tr = null;

        // Length of each half swing
        float period = duration / (2 * count);
        int i = 0;
        // The i < count*2 check makes count full swings, one positive and one negative half each.
        // With count 2 and duration 1 every half swing lasts 0.25 seconds.
        for (float t = 0.0f; t <= duration && i < count * 2; )
        {
            // pause me
            if (!enabled)
            {
                yield return null;
                continue;
            }

            tr = UITweener.Begin<TweenRotation>(widget.gameObject, period);
            tr.method = UITweener.Method.Linear;
            tr.from = originalRotation;
            // Even half-swings go to +10 degrees and odd ones to -10. The angle argument is not
            // used here.
            tr.to = new Vector3(originalRotation.x, originalRotation.y, originalRotation.z + ((i & 1) == 0 ? 10 : -10));

            float timestamp = Time.timeSinceLevelLoad;
            yield return new WaitForSeconds(period );
            
            i++;
            
            // Extend the duration by any small delay or hiccup that draws out the apparent time.
            duration += Time.timeSinceLevelLoad - timestamp;
        }

        // Get rid of the temp variables
        if(tr!=null) Destroy(tr);

        // Finish at the initial rotation.
        transform.rotation = Quaternion.Euler(originalRotation);
    }
	
    // This function does the color cycling by lerping between colors over time.
    IEnumerator FlashColors(int multiplier)
    {
        // Get out if we have no color cycle
        if (colors.Length <= 0)
        {
            yield break;
        }

        // Cycle colors
        while (true)
        {
            // I'm paused, so sleep
            if (!enabled)
            {
                yield return null;
                continue;
            }

            // get start and end colors for this cycle
            Color startColor = colors[colorIndex++];
            // The cycle wraps at whichever is smaller, the multiplier or the colour count. A
            // multiplier of 3 with 5 colours cycles through colours 0, 1 and 2 only.
            if (colorIndex > multiplier - 1 || colorIndex >= colors.Length) colorIndex = 0;
            Color endColor = colors[colorIndex];
            
            // figure out how long to fade
            float fadeTime = colorCyclePeriod / multiplier;
            // A zero or negative period sets the colour at once, one colour per frame, instead of
            // dividing by zero in the lerp.
            if (fadeTime <= 0.0f)
            {
                widget.color = endColor;
                yield return null;
                continue;
            }

            // begin the tween
            float t = 0.0f;
            while (t < fadeTime)
            {
                // update timer
                t += Time.deltaTime;

                // update color 
                Color color = Color.Lerp(startColor, endColor, t / fadeTime);
                widget.color = color;
                yield return null;
            }
        }
    }
    #endregion
}
