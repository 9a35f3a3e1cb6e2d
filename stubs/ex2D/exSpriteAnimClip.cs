// Stand-in for ex2D's exSpriteAnimClip: a named clip asset of frames at a rate, with a wrap mode, a stop action and events.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimClip : ScriptableObject
{
    // What happens to the sprite when a clip that does not repeat reaches its end.
    public enum StopAction
    {
        DoNothing,
        DefaultSprite,
        Hide,
        Destroy,
    }

    // The argument an event sends with its message.
    public enum ParamType
    {
        None,
        String,
        Float,
        Int,
        Bool,
        Object,
    }

    // At `time` seconds into the clip, `methodName` is sent to the sprite's GameObject.
    [Serializable]
    public class EventInfo
    {
        public float time;
        public string methodName;
        public ParamType paramType = ParamType.None;
        public string stringParam;
        public float floatParam;
        public int intParam;
        public bool boolParam;
        public UnityEngine.Object objectParam;
        public SendMessageOptions msgOptions = SendMessageOptions.RequireReceiver;

        public object Argument
        {
            get
            {
                switch (paramType)
                {
                    case ParamType.String: return stringParam;
                    case ParamType.Float: return floatParam;
                    case ParamType.Int: return intParam;
                    case ParamType.Bool: return boolParam;
                    case ParamType.Object: return objectParam;
                    default: return null;
                }
            }
        }
    }

    public int frameCount = 1;
    public float frameRate = 60f;
    public WrapMode wrapMode = WrapMode.Once;
    public StopAction stopAction = StopAction.DoNothing;
    public List<EventInfo> eventInfos = new List<EventInfo>();

    // Seconds: frameCount frames at frameRate frames a second.
    public float length
    {
        get { return frameRate > 0f ? frameCount / frameRate : 0f; }
    }
}
