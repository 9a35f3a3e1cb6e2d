// Stand-in for the game's Unity scene and prefabs: builds the objects, components and Inspector values the game looks up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
    static GameObject uiRoot, prefabs;

    public static void Build()
    {
        PlayerLoop.BeginLoading();
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        BuildWorld();
        BuildUI();
        BuildPlay();
        BuildDebug();
        // As the scene is loaded, no serialized curve, list or [Serializable] options field is left null.
        foreach (var go in PlayerLoop.AllGameObjects())
            foreach (var c in go.GetComponents<MonoBehaviour>()) Fill(c, 0, false);
        // The script execution order: ScalingEnforcer frames the camera before CameraController reads its framing as the game's.
        PlayerLoop.EndLoading(mb => mb is GameRoot || mb is ScalingEnforcer ? 0 : mb is GameStateManager ? 2 : 1);
    }

    // ---- helpers: what the Inspector would hold ----

    public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        if (!active) go.SetActive(false);
        return go;
    }

    // A prefab: an active template kept under an inactive holder, so only its clones run.
    static GameObject Prefab(string name)
    {
        return Child(prefabs, name);
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    static UILabel Label(GameObject parent, string name, string text, float x = 0, float y = 0)
    {
        var label = Add<UILabel>(Child(parent, name, x, y));
        label.text = text;
        return label;
    }

    static UISprite Sprite(GameObject parent, string name, float x = 0, float y = 0)
    {
        return Add<UISprite>(Child(parent, name, x, y));
    }

    // An NGUI button: a collider, a button and a message to its target.
    static GameObject Button(GameObject parent, string name, GameObject target, string function, string text, float x = 0, float y = 0)
    {
        var go = Child(parent, name, x, y);
        go.transform.localScale = new Vector3(200, 60, 1);
        Add<BoxCollider>(go);
        Add<UIButton>(go);
        if (function != null)
        {
            var message = Add<UIButtonMessage>(go);
            message.target = target;
            message.functionName = function;
        }
        if (text != null) Label(go, "Label", text);
        return go;
    }

    // A slide in from an offset, that can run again each time its object is enabled.
    static PennerTween Slide(GameObject go, float dx, float dy, float duration = 0.5f, bool realTime = false)
    {
        var tween = Add<PennerTween>(go);
        tween.options = new PennerTweenOptions
        {
            type = EaseType.EaseInOutBackElastic,
            duration = duration,
            startValue = new Vector3(dx, dy, 0),
            isStartValueRelative = true,
            useCurrentPositionAsEndValue = true,
            refireOnEnable = true,
            useRealTime = realTime,
        };
        return tween;
    }

    static AnimationCurve Linear(float from = 0, float to = 1, float duration = 1)
    {
        return new AnimationCurve(new Keyframe(0, from, to - from, to - from), new Keyframe(duration, to, to - from, to - from));
    }

    // Fills what Unity never leaves null (curves, lists, arrays, [Serializable] options) and, for each unset
    // reference to a component, a placeholder child object holding one (or the owner's own, where it has one).
    static T Wire<T>(T component, int depth = 2) where T : Component
    {
        Fill(component, depth, true);
        return component;
    }

    static void Fill(Component component, int depth, bool placeholders)
    {
        for (Type t = component.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                object value = f.GetValue(component);
                if (value is UnityEngine.Object uo ? uo : value != null) continue;
                if (!placeholders && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
                object filled = placeholders || !f.FieldType.IsArray ? Placeholder(component, f.FieldType, f.Name, depth) : Array.CreateInstance(f.FieldType.GetElementType(), 0);
                if (filled != null) f.SetValue(component, filled);
            }
        }
    }

    static object Placeholder(Component owner, Type type, string name, int depth)
    {
        if (type == typeof(AnimationCurve)) return Linear();
        if (type == typeof(AudioClip)) return new AudioClip { name = name };
        if (type.IsArray)
        {
            var element = type.GetElementType();
            var arr = Array.CreateInstance(element, element == typeof(AudioClip) ? 1 : 0);
            if (arr.Length == 1) arr.SetValue(new AudioClip { name = name }, 0);
            return arr;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type == typeof(GameObject)) return depth > 0 ? Child(owner.gameObject, name) : null;
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
        {
            for (Transform t = owner.transform; t != null; t = t.parent)
            {
                var own = t.gameObject.GetComponent(type);
                if (own != null && own != owner) return own;
            }
            if (depth <= 0) return null;
            var holder = Child(owner.gameObject, name);
            if (type == typeof(Transform)) return holder.transform;
            var made = holder.AddComponent(type);
            if (made is MonoBehaviour) Wire(made, depth - 1);
            return made;
        }
        if (type.IsClass && type.IsSerializable && type.Namespace == null && type.GetConstructor(Type.EmptyTypes) != null)
            return Activator.CreateInstance(type);
        return null;
    }

    static T Asset<T>(string name) where T : UnityEngine.Object
    {
        var asset = Resources.Load(name) as T;
        if (asset == null) throw new InvalidOperationException("Missing asset " + name);
        return asset;
    }
}
