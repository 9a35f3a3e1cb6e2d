// Stand-in for ex2D's exSpriteAnimState: one clip's playing state inside an exSpriteAnimation.
using UnityEngine;

public class exSpriteAnimState
{
    public readonly exSpriteAnimClip clip;
    public readonly string name;
    public WrapMode wrapMode;

    // Seconds into the clip. A looping clip keeps it within one cycle.
    public float time;

    public exSpriteAnimState(exSpriteAnimClip clip)
    {
        this.clip = clip;
        name = clip.name;
        wrapMode = clip.wrapMode;
    }

    public float length { get { return clip.length; } }

    // Changes the wrap mode without cutting the clip short: a looping clip taken to Once plays on
    // to the end of its current cycle and then stops.
    public void ChangeWrapModeSafe(WrapMode mode)
    {
        float len = length;
        if (len > 0f && time >= len) time %= len;
        wrapMode = mode;
    }
}
