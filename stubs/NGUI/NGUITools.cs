// Stand-in for NGUI's helpers: NGUITools (activation, alpha, colliders, sound, cameras), NGUIMath (widget bounds) and BetterList.
using UnityEngine;

public static class NGUITools
{
    // On: the object is activated, and when none of its children is active (the older, unnested
    // scheme) its children are activated the same way, down the tree. Off: the object alone.
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform);
        else go.SetActive(false);
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        if (go == null) return;
        foreach (Transform child in go.transform)
        {
            if (state) Activate(child);
            else child.gameObject.SetActive(false);
        }
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) return;
        foreach (Transform child in t)
            Activate(child);
    }

    // Sets the alpha of every widget under t, inactive ones included.
    public static void SetAlphaInChildren(Transform t, float alpha)
    {
        if (t == null) return;
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>(true)) w.alpha = alpha;
    }

    // Gives the object a trigger BoxCollider covering the widgets under it (replacing another
    // collider), sized in the object's local space.
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        Collider col = go.GetComponent<Collider>();
        BoxCollider box = col as BoxCollider;
        if (box == null)
        {
            if (col != null) Object.DestroyImmediate(col);
            box = go.AddComponent<BoxCollider>();
        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
        box.isTrigger = true;
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }

    // Nothing is played; no AudioSource is handed back.
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch) { return null; }
    public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }
    public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }

    // The camera that draws a layer: an active camera on that layer, else the UI camera, else the main one.
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera cam in (Camera[])Object.FindObjectsOfType(typeof(Camera)))
            if (cam.enabled && cam.gameObject.layer == layer) return cam;
        var ui = (UICamera)Object.FindObjectOfType(typeof(UICamera));
        if (ui != null && ui.cachedCamera != null) return ui.cachedCamera;
        return Camera.main;
    }
}

public static class NGUIMath
{
    // World-space bounds of the active widgets under t (t's position, zero size, when there are none).
    public static Bounds CalculateAbsoluteWidgetBounds(Transform t)
    {
        return Enclose(t, null);
    }

    // The same, in t's local space.
    internal static Bounds CalculateRelativeWidgetBounds(Transform t)
    {
        return Enclose(t, t);
    }

    static Bounds Enclose(Transform t, Transform space)
    {
        bool any = false;
        Bounds b = new Bounds(space == null ? t.position : Vector3.zero, Vector3.zero);
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
        {
            w.GetLocalCorners(out Vector3 min, out Vector3 max);
            Vector3[] corners =
            {
                new Vector3(min.x, min.y, 0f), new Vector3(min.x, max.y, 0f),
                new Vector3(max.x, max.y, 0f), new Vector3(max.x, min.y, 0f),
            };
            foreach (Vector3 c in corners)
            {
                Vector3 p = w.cachedTransform.TransformPoint(c);
                if (space != null) p = space.InverseTransformPoint(p);
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }

    // A 0..1 texture rectangle in pixels, y measured from the top.
    public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
    {
        float xMin = rect.xMin * width, xMax = rect.xMax * width;
        float yMin = (1f - rect.yMax) * height, yMax = (1f - rect.yMin) * height;
        if (round)
        {
            xMin = Mathf.RoundToInt(xMin); xMax = Mathf.RoundToInt(xMax);
            yMin = Mathf.RoundToInt(yMin); yMax = Mathf.RoundToInt(yMax);
        }
        return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    // How far to move a view (area) so it stays within the content (rect) where the content is the
    // larger, or keeps the content inside it where the view is the larger. Per axis.
    internal static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        return new Vector2(Constrain(minRect.x, maxRect.x, minArea.x, maxArea.x), Constrain(minRect.y, maxRect.y, minArea.y, maxArea.y));
    }

    static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        if (max - min > areaMax - areaMin)
        {
            if (areaMin < min) return min - areaMin;
            if (areaMax > max) return max - areaMax;
        }
        else
        {
            if (min < areaMin) return min - areaMin;
            if (max > areaMax) return max - areaMax;
        }
        return 0f;
    }
}

// A growable list with its buffer exposed.
public class BetterList<T>
{
    public T[] buffer = new T[0];
    public int size;

    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

    public void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, System.Math.Max(8, buffer.Length * 2));
        buffer[size++] = item;
    }

    public void Clear() { size = 0; }
}
