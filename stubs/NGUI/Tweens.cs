// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenRotation) and SpringPosition; they run in real time, so they go on while the game is paused.
using UnityEngine;

// Moves tweenFactor from 0 to 1 over duration seconds of real time and samples the eased factor.
// Once: stops at exactly 1 (or 0 when played backwards) and disables itself. Loop: wraps to 0.
// PingPong: turns round at each end and runs on. Disabling it pauses it where it is.
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float duration = 1f;

    float mFactor;
    float mDirection = 1f;
    float mLastRealTime;

    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

    float amountPerDelta { get { return duration > 0f ? 1f / duration : 1000f; } }

    // Finds or adds the tween on the object, sets its duration, rewinds it to 0, plays it forward
    // once and enables it.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.style = Style.Once;
        comp.mLastRealTime = Time.realtimeSinceStartup;
        comp.enabled = true;
        return comp;
    }

    // A tween begun with no duration jumps to its end at once and stops.
    protected void FinishIfInstant()
    {
        if (duration > 0f) return;
        tweenFactor = 1f;
        Sample(1f, true);
        enabled = false;
    }

    protected virtual void OnEnable() { mLastRealTime = Time.realtimeSinceStartup; }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        float delta = now - mLastRealTime;
        mLastRealTime = now;

        mFactor += amountPerDelta * delta * mDirection;

        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.FloorToInt(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.FloorToInt(mFactor));
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.FloorToInt(mFactor);
                mDirection = -mDirection;
            }
        }

        if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            if ((mFactor == 1f && mDirection > 0f) || (mFactor == 0f && mDirection < 0f)) enabled = false;
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    // Applies the tween at a factor, eased by the method.
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
            case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
            case Method.EaseInOut: val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI); break;
        }
        OnUpdate(val, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Rewinds to the start of the direction it is playing in (0 forward, 1 backward) and samples it.
    public void Reset()
    {
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    // Rewinds to the given end (0 the start, 1 the end) and samples it.
    public void Reset(int end)
    {
        mFactor = Mathf.Clamp01(end);
        Sample(mFactor, false);
    }

    // Plays on from where it is, forward or backward, and enables it.
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }

    // Scales the object from its present scale to `scale`; a zero duration jumps there at once.
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.scale;
        comp.to = scale;
        comp.FinishIfInstant();
        return comp;
    }
}

// Turns the local rotation between two sets of Euler angles.
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
    }

    // Turns the object from its present rotation to `rot`; a zero duration jumps there at once.
    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation comp = Begin<TweenRotation>(go, duration);
        comp.from = comp.transform.localRotation.eulerAngles;
        comp.to = rot.eulerAngles;
        comp.FinishIfInstant();
        return comp;
    }
}

// Springs the local position towards target in real time (each millisecond closes strength/1000 of
// the gap) and disables itself on arrival, within a thousandth of the distance it started from.
public class SpringPosition : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    float mThreshold;
    float mLastRealTime;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null) sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.mThreshold = 0f;
        sp.mLastRealTime = Time.realtimeSinceStartup;
        sp.enabled = true;
        return sp;
    }

    void OnEnable() { mLastRealTime = Time.realtimeSinceStartup; }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        float delta = Mathf.Min(now - mLastRealTime, 1f);
        mLastRealTime = now;

        Vector3 pos = transform.localPosition;
        if (mThreshold == 0f) mThreshold = (target - pos).magnitude * 0.001f;

        int ms = Mathf.RoundToInt(delta * 1000f);
        float keep = Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
        pos = target + (pos - target) * keep;

        if ((target - pos).magnitude <= mThreshold)
        {
            transform.localPosition = target;
            enabled = false;
        }
        else
        {
            transform.localPosition = pos;
        }
    }
}
