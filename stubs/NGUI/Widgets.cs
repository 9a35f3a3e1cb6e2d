// Stand-in for NGUI's widgets (UIWidget, UISprite, UISlicedSprite, UILabel, UITexture) and the atlas and font they name; nothing is drawn.
using System;
using UnityEngine;

// A rectangle of the UI. As in NGUI 2.x, its size is its transform's localScale times relativeSize
// (one for sprites, the text extent for labels), placed around the pivot.
public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mDepth;
    protected Material mMat;

    public Color color { get { return mColor; } set { mColor = value; } }

    public float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Transform cachedTransform { get { return transform; } }

    // Each widget gets a blank material of its own until one is given.
    public virtual Material material
    {
        get { if (mMat == null) mMat = new Material(Shader.Find("Unlit/Transparent Colored")); return mMat; }
        set { mMat = value; }
    }

    // Where the pivot sits, as a fraction of the size: the geometry spans x 0..1 and y 0..-1,
    // moved by this offset (Center gives -0.5, 0.5).
    public Vector2 pivotOffset
    {
        get
        {
            Vector2 v = Vector2.zero;
            if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
            else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
            if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
            else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
            return v;
        }
    }

    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    // The widget's rectangle in its own local space (before its transform).
    internal void GetLocalCorners(out Vector3 min, out Vector3 max)
    {
        Vector2 size = relativeSize;
        Vector2 offset = pivotOffset;
        float x0 = offset.x * size.x, y1 = offset.y * size.y;
        min = new Vector3(x0, y1 - size.y, 0f);
        max = new Vector3(x0 + size.x, y1, 0f);
    }

    // Nothing is drawn, so there is nothing to rebuild.

    // Snaps the local position to whole units; the scale is left alone (no sprite data to size from).
    public virtual void MakePixelPerfect()
    {
        Vector3 p = cachedTransform.localPosition;
        cachedTransform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), Mathf.RoundToInt(p.z));
    }

    // Geometry fill; never called here since nothing is drawn.
    public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }
}

public class UIAtlas : MonoBehaviour
{
    public enum Coordinates { Pixels, TexCoords }

    public Coordinates coordinates = Coordinates.Pixels;
    public float pixelSize = 1f;
    public Material spriteMaterial;
}

public class UIFont : MonoBehaviour
{
    public int size = 32;
    public int verticalSpacing;

    internal static readonly UIFont Plain = new UIFont();
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    [SerializeField] string mSpriteName;
    protected Rect mInner = new Rect(0, 0, 0, 0);
    protected Rect mOuter = new Rect(0, 0, 0, 0);

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    public override Material material
    {
        get { return atlas != null && atlas.spriteMaterial != null ? atlas.spriteMaterial : base.material; }
        set { base.material = value; }
    }
}

public class UISlicedSprite : UISprite
{
    public virtual Vector4 border { get { return Vector4.zero; } }
}

public class UITexture : UIWidget
{
    public Texture mainTexture
    {
        get { return material.mainTexture; }
        set { material.mainTexture = value; }
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] UIFont mFont;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    // A label always has a font; a plain one stands in when none is given.
    public UIFont font { get { return mFont != null ? mFont : UIFont.Plain; } set { mFont = value; } }

    // No wrapping is done, so the processed text is the text.
    public string processedText { get { return mText; } }

    // The printed size in units of the font size (the label's localScale): a glyph advances half a
    // unit, a line is one unit high plus the font's spacing; colour tags print nothing; at least 1 x 1.
    public override Vector2 relativeSize
    {
        get
        {
            string[] lines = StripTags(mText).Split('\n');
            int widest = 0;
            foreach (string line in lines) widest = Math.Max(widest, line.Length);
            UIFont f = font;
            float spacing = f.size > 0 ? (float)f.verticalSpacing / f.size : 0f;
            float w = widest * 0.5f;
            float h = lines.Length + (lines.Length - 1) * spacing;
            return new Vector2(Mathf.Max(w, 1f), Mathf.Max(h, 1f));
        }
    }

    // Removes NGUI colour tags: [RRGGBB] and [-].
    static string StripTags(string s)
    {
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '[')
            {
                if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']') { i += 2; continue; }
                if (i + 7 < s.Length && s[i + 7] == ']' && IsHex(s, i + 1, 6)) { i += 7; continue; }
            }
            sb.Append(s[i]);
        }
        return sb.ToString();
    }

    static bool IsHex(string s, int start, int count)
    {
        for (int i = start; i < start + count; i++)
            if (!Uri.IsHexDigit(s[i])) return false;
        return true;
    }
}
