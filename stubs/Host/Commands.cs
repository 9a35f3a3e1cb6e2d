// Stand-in for the Unity player's input and Inspector: the typed commands that drive the game.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Commands
{
    public void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "frames": Frames(int.Parse(words[1])); break;
                case "wait": Frames(Mathf.CeilToInt(float.Parse(words[1], CultureInfo.InvariantCulture) / PlayerLoop.FrameTime)); break;
                case "key": Key(words[1]); break;
                case "click": Click(Find(rest)); break;
                case "press": Press(Find(rest), true); break;
                case "release": Press(Find(rest), false); break;
                case "tap": Tap(new Vector2(Number(words[1]), Number(words[2]))); break;
                case "tapat": Tap(ScreenPoint(Find(rest))); break;
                case "touches": Tap(Enumerable.Range(0, words.Length / 2).Select(i => new Vector2(Number(words[1 + 2 * i]), Number(words[2 + 2 * i]))).ToArray()); break;
                case "slide": Component<UISlider>(Find(words[1])).sliderValue = Number(words[2]); Frames(1); break;
                case "type": Component<UIInput>(Find(words[1])).text = rest.Substring(words[1].Length).Trim(); Frames(1); break;
                case "guislide": GuiSlide(Number(words[1])); break;
                case "call": Call(words); break;
                case "set": Set(words, rest); break;
                case "show": Show.Print(); break;
                default: Console.WriteLine("Unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is CommandException || e is OverflowException || e is InvalidCastException)
        {
            Console.WriteLine("Error: " + e.Message);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    class CommandException : Exception { public CommandException(string message) : base(message) { } }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !PlayerLoop.QuitRequested; i++) PlayerLoop.RunFrame();
    }

    static void Key(string name)
    {
        var key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        Input.Press(key);
        // NGUI sends a key to the selected object; with none selected, to the UI objects that take input.
        GameObject selected = UICamera.selectedObject;
        if (selected != null && selected.activeInHierarchy) selected.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
        else
            foreach (var c in GameRoot.UIRootMain.GetComponentsInChildren<Collider>().Where(c => c.enabled))
                c.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
        Frames(1);
        Input.Release(key);
        Frames(1);
    }

    // NGUI's camera delivers a click to the object under the pointer when its collider is enabled.
    static void Press(GameObject go, bool down)
    {
        Clickable(go);
        if (down)
        {
            UICamera.selectedObject = go;
            go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        Frames(1);
    }

    /// <summary>
    /// Unlike NGUI's UICamera, which raycasts to find the collider under the pointer, this sends
    /// the press, release and click straight to the named object within one frame. An object
    /// covered by another one still receives them. Clickable only checks that the object is active
    /// and that its collider, if it has one, is enabled.
    /// </summary>
    static void Click(GameObject go)
    {
        Clickable(go);
        UICamera.selectedObject = go;
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Frames(1);
    }

    static void Clickable(GameObject go)
    {
        if (!go.activeInHierarchy) throw new CommandException(Show.PathOf(go) + " is not active");
        if (go.collider != null && !go.collider.enabled) throw new CommandException(Show.PathOf(go) + " does not take clicks now (collider off)");
    }

    // Touches held for a frame at screen points; the first is also the mouse, as on a touch screen.
    static void Tap(params Vector2[] points)
    {
        if (points.Length == 0) throw new CommandException("No screen point given");
        Input.SetTouches(points);
        Input.SetMouseButton(true);
        Input.mousePosition = points[0];
        Frames(1);
        Input.SetTouches();
        Input.SetMouseButton(false);
        Frames(1);
    }

    // Drags the slider a script's OnGUI draws (the debug panel's start-round slider) to a value.
    static void GuiSlide(float value)
    {
        GUI.SliderValue = value;
        Frames(1);
        if (GUI.SliderValue == null) return;
        GUI.SliderValue = null;
        throw new CommandException("No GUI slider is shown");
    }

    static Vector2 ScreenPoint(GameObject go)
    {
        bool ui = go.transform.root.GetComponent<UIRoot>() != null;
        Camera cam = ui ? GameRoot.UICameraMain.camera : GameRoot.CameraMain;
        return cam.WorldToScreenPoint(go.transform.position);
    }

    // A slash path from a root object, or a unique object name.
    public static GameObject Find(string path)
    {
        var all = PlayerLoop.AllGameObjects().ToList();
        if (path.Contains("/"))
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (var root in all.Where(g => g.transform.parent == null && g.name == parts[0]))
            {
                Transform t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
                if (t != null) return t.gameObject;
            }
            throw new CommandException("No object at " + path);
        }
        var named = all.Where(g => g.name == path).ToList();
        if (named.Count > 1) named = named.Where(g => g.activeInHierarchy).ToList();
        if (named.Count == 1) return named[0];
        throw new CommandException(named.Count == 0 ? "No object named " + path : path + " names several objects: give its path");
    }

    static T Component<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        if (c == null) throw new CommandException(Show.PathOf(go) + " has no " + typeof(T).Name);
        return c;
    }

    static Type TypeNamed(string name)
    {
        return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new CommandException("No type " + name);
    }

    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (value == "null" && !type.IsValueType) return null;
        if (type.IsEnum) return Enum.Parse(type, value, true);
        if (type == typeof(bool)) return bool.Parse(value);
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    // call TYPE.METHOD [ARGS] (static) or call PATH TYPE.METHOD [ARGS] (on that object's component).
    static void Call(string[] words)
    {
        object target = null;
        int at = 1;
        if (words.Length > 2 && words[2].Contains(".") && !words[1].EndsWith(")"))
        {
            // A first word that is no TYPE.METHOD names an object, whether or not it is found.
            try { target = Find(words[1]); at = 2; } catch (CommandException) when (words[1].Contains(".") && !words[1].Contains("/")) { target = null; }
        }
        // The method follows the last dot, so the type may name its namespace.
        int dot = words[at].LastIndexOf('.');
        string[] member = { words[at].Substring(0, dot), words[at].Substring(dot + 1) };
        Type type = TypeNamed(member[0]);
        string[] args = words.Skip(at + 1).ToArray();
        var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
        MethodInfo m = type.GetMethods(flags).FirstOrDefault(x => x.Name == member[1] && x.GetParameters().Length == args.Length)
            ?? throw new CommandException("No method " + words[at] + " taking " + args.Length + " arguments");
        if (target != null) target = Component(target as GameObject, type);
        object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        object result = m.Invoke(target, values);
        if (result != null) Console.WriteLine(result);
        Frames(1);
    }

    // set PATH TYPE.FIELD VALUE
    static void Set(string[] words, string rest)
    {
        GameObject go = Find(words[1]);
        string[] member = words[2].Split('.');
        object c = Component(go, TypeNamed(member[0]));
        string value = rest.Substring(rest.IndexOf(words[2]) + words[2].Length).Trim();
        var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        FieldInfo f = c.GetType().GetField(member[1], flags);
        if (f != null) f.SetValue(c, Convert(value, f.FieldType));
        else
        {
            PropertyInfo p = c.GetType().GetProperty(member[1], flags) ?? throw new CommandException("No member " + words[2]);
            p.SetValue(c, Convert(value, p.PropertyType));
        }
        Frames(1);
    }

    static Component Component(GameObject go, Type type)
    {
        return go.GetComponent(type) ?? throw new CommandException(Show.PathOf(go) + " has no " + type.Name);
    }
}
