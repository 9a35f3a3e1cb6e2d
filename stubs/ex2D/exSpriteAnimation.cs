// Stand-in for ex2D's exSpriteAnimation: plays named clips on the sprite's GameObject in game time, sending their events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class exSpriteAnimation : MonoBehaviour
{
    public exSpriteAnimClip defaultAnimation;
    public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
    public bool playAutomatically;

    // Multiplies the game's scaled time; 0 holds the clip where it is.
    public float timeScale = 1f;

    // A clip stopped, at its end or by Stop(): the animation and the clip's name.
    public event Action<exSpriteAnimation, string> OnStopped;

    // Built from the clips on first use, so clones start with fresh states.
    readonly Dictionary<string, exSpriteAnimState> states = new Dictionary<string, exSpriteAnimState>();
    exSpriteAnimState current;
    exAtlas defaultAtlas;
    int defaultIndex = -1;

    void Awake()
    {
        exSprite sprite = GetComponent<exSprite>();
        if (sprite != null)
        {
            defaultAtlas = sprite.atlas;
            defaultIndex = sprite.index;
        }
        if (playAutomatically && defaultAnimation != null) PlayDefault();
    }

    void Update()
    {
        if (current != null) Advance(current, Time.deltaTime * timeScale);
    }

    public exSpriteAnimState AddAnimation(exSpriteAnimClip clip)
    {
        if (clip == null) return null;
        if (!animations.Contains(clip)) animations.Add(clip);
        return StateOf(clip);
    }

    // The state of the clip of that name, or null if this animation has no such clip.
    public exSpriteAnimState GetAnimation(string name)
    {
        exSpriteAnimClip clip = animations.FirstOrDefault(c => c != null && c.name == name);
        if (clip == null && defaultAnimation != null && defaultAnimation.name == name) clip = defaultAnimation;
        return clip != null ? StateOf(clip) : null;
    }

    // The state playing now, or null when no clip plays.
    public exSpriteAnimState GetCurrentAnimation()
    {
        return current;
    }

    // Starts the clip from its beginning.
    public void Play(string name)
    {
        exSpriteAnimState state = GetAnimation(name);
        if (state == null)
        {
            Debug.LogWarning("exSpriteAnimation on " + gameObject.name + " has no clip " + name);
            return;
        }
        state.time = 0f;
        current = state;
    }

    public void PlayDefault()
    {
        if (defaultAnimation == null) return;
        AddAnimation(defaultAnimation);
        Play(defaultAnimation.name);
    }

    // An empty name asks whether any clip plays. A frozen (disabled) animation still counts as playing.
    public bool IsPlaying(string name = "")
    {
        if (current == null) return false;
        return string.IsNullOrEmpty(name) || current.name == name;
    }

    // The frame shown now, or -1 when no clip plays.
    public int GetCurFrameIndex()
    {
        if (current == null) return -1;
        exSpriteAnimClip clip = current.clip;
        float len = current.length;
        float t = current.time;
        if (current.wrapMode == WrapMode.PingPong && t > len) t = 2f * len - t;
        int frame = (int)(t * clip.frameRate);
        return Mathf.Clamp(frame, 0, Mathf.Max(0, clip.frameCount - 1));
    }

    public void Stop()
    {
        exSpriteAnimState state = current;
        if (state == null) return;
        current = null;
        state.time = 0f;
        switch (state.clip.stopAction)
        {
            case exSpriteAnimClip.StopAction.DefaultSprite:
                exSprite sprite = GetComponent<exSprite>();
                if (sprite != null) sprite.SetSprite(defaultAtlas, defaultIndex);
                break;
            case exSpriteAnimClip.StopAction.Hide:
                exSprite hidden = GetComponent<exSprite>();
                if (hidden != null) hidden.enabled = false;
                break;
            case exSpriteAnimClip.StopAction.Destroy:
                Destroy(gameObject);
                break;
        }
        if (OnStopped != null) OnStopped(this, state.name);
    }

    exSpriteAnimState StateOf(exSpriteAnimClip clip)
    {
        exSpriteAnimState state;
        if (!states.TryGetValue(clip.name, out state) || state.clip != clip)
        {
            state = new exSpriteAnimState(clip);
            states[clip.name] = state;
        }
        return state;
    }

    static bool Repeats(WrapMode mode)
    {
        return mode == WrapMode.Loop || mode == WrapMode.PingPong;
    }

    // Moves the state on by delta seconds, sending the events passed on the way. Loop and PingPong
    // wrap (PingPong's cycle is there and back), ClampForever holds the last frame, the others stop.
    void Advance(exSpriteAnimState state, float delta)
    {
        if (delta <= 0f) return;
        float len = state.length;
        for (int guard = 0; current == state; guard++)
        {
            float cycle = state.wrapMode == WrapMode.PingPong ? 2f * len : len;
            float from = state.time, to = from + delta;
            if (Repeats(state.wrapMode) && cycle > 0f && to >= cycle)
            {
                state.time = cycle;
                SendEvents(state, from, cycle, false);
                if (current != state) return;
                delta = to - cycle;
                if (guard > 1000) delta %= cycle;
                state.time = 0f;
                continue;
            }
            if (!Repeats(state.wrapMode) && to >= len)
            {
                if (state.wrapMode == WrapMode.ClampForever && from >= len) return;
                state.time = len;
                SendEvents(state, from, len, true);
                if (current == state && state.wrapMode != WrapMode.ClampForever) Stop();
                return;
            }
            state.time = to;
            SendEvents(state, from, to, false);
            return;
        }
    }

    // Sends the events whose time falls in [from, to) of the cycle, or [from, to] at a clip's end.
    void SendEvents(exSpriteAnimState state, float from, float to, bool includeEnd)
    {
        List<exSpriteAnimClip.EventInfo> events = state.clip.eventInfos;
        if (events == null || events.Count == 0) return;
        float len = state.length;
        var due = new List<KeyValuePair<float, exSpriteAnimClip.EventInfo>>();
        foreach (var e in events)
        {
            if (e == null || string.IsNullOrEmpty(e.methodName)) continue;
            AddIfDue(due, e.time, e, from, to, includeEnd);
            if (state.wrapMode == WrapMode.PingPong && e.time < len) AddIfDue(due, 2f * len - e.time, e, from, to, includeEnd);
        }
        foreach (var pair in due.OrderBy(p => p.Key))
        {
            if (current != state || this == null) return;
            exSpriteAnimClip.EventInfo e = pair.Value;
            if (e.paramType == exSpriteAnimClip.ParamType.None && e.msgOptions == SendMessageOptions.RequireReceiver)
                gameObject.SendMessage(e.methodName);
            else
                gameObject.SendMessage(e.methodName, e.Argument, e.msgOptions);
        }
    }

    static void AddIfDue(List<KeyValuePair<float, exSpriteAnimClip.EventInfo>> due, float t, exSpriteAnimClip.EventInfo e, float from, float to, bool includeEnd)
    {
        if (t >= from && (t < to || (includeEnd && t <= to))) due.Add(new KeyValuePair<float, exSpriteAnimClip.EventInfo>(t, e));
    }
}
