// Stand-in for ex2D's exSprite: a sprite from an atlas with colour, scale, size and flipping; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class exSprite : MonoBehaviour
{
    public exAtlas atlas;
    public int index = -1;
    public bool useTextureOffset = true;

    [SerializeField] Color color_ = Color.white;
    [SerializeField] Vector2 scale_ = Vector2.one;
    [SerializeField] float width_ = 1f;
    [SerializeField] float height_ = 1f;
    [SerializeField] bool customSize_;

    public Color color
    {
        get { return color_; }
        set { color_ = value; }
    }

    // The alpha of the colour.
    public float opacity
    {
        get { return color_.a; }
        set { color_.a = value; }
    }

    // The sprite's own scale, applied to its mesh on top of the transform; a negative x is a horizontal flip.
    public Vector2 scale
    {
        get { return scale_; }
        set { scale_ = value; UpdateRendererSize(); }
    }

    public float width
    {
        get { return width_; }
        set { width_ = value; UpdateRendererSize(); }
    }

    public float height
    {
        get { return height_; }
        set { height_ = value; UpdateRendererSize(); }
    }

    // When false, SetSprite takes the size of the atlas element.
    public bool customSize
    {
        get { return customSize_; }
        set { customSize_ = value; }
    }

    public exSpriteAnimation spanim { get { return GetComponent<exSpriteAnimation>(); } }

    // The sprite's rectangle in local space, centred on the object, with the sprite's scale applied.
    public Rect boundingRect
    {
        get
        {
            float w = Mathf.Abs(width_ * scale_.x), h = Mathf.Abs(height_ * scale_.y);
            return new Rect(-w * 0.5f, -h * 0.5f, w, h);
        }
    }

    public MeshFilter meshFilter
    {
        get
        {
            EnsureMesh();
            return GetComponent<MeshFilter>();
        }
    }

    void Awake()
    {
        EnsureMesh();
        UpdateRendererSize();
        UpdateRendererEnabled();
    }

    void OnEnable() { UpdateRendererEnabled(); }
    void OnDisable() { UpdateRendererEnabled(); }

    public void SetSprite(exAtlas atlas, int index, bool useTextureOffset = true)
    {
        this.atlas = atlas;
        this.index = index;
        this.useTextureOffset = useTextureOffset;
        exAtlas.Element element = atlas != null ? atlas.GetElement(index) : null;
        if (element != null && !customSize_)
        {
            width_ = element.width;
            height_ = element.height;
            UpdateRendererSize();
        }
    }

    // Mirrors the sprite horizontally.
    public void HFlip()
    {
        scale = new Vector2(-scale_.x, scale_.y);
    }

    // Faces the sprite mirrored (true) or as drawn (false), whatever it faced before.
    public void HFlip(bool flipped)
    {
        if ((scale_.x < 0f) != flipped) HFlip();
    }

    // Writes the sprite's corners into the mesh.
    public void ForceUpdateMesh(Mesh mesh)
    {
        if (mesh == null) return;
        Rect r = boundingRect;
        mesh.vertices = new[]
        {
            new Vector3(r.xMin, r.yMin, 0f), new Vector3(r.xMin, r.yMax, 0f),
            new Vector3(r.xMax, r.yMax, 0f), new Vector3(r.xMax, r.yMin, 0f),
        };
        mesh.bounds = new Bounds(Vector3.zero, new Vector3(r.width, r.height, 0f));
    }

    // Like ex2D's required components: a mesh filter with a mesh and a renderer with its own material.
    void EnsureMesh()
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null) filter = gameObject.AddComponent<MeshFilter>();
        if (filter.mesh == null)
        {
            filter.mesh = new Mesh { name = name };
            filter.sharedMesh = filter.mesh;
        }
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null) meshRenderer = gameObject.AddComponent<MeshRenderer>();
        if (meshRenderer.material == null)
        {
            meshRenderer.material = new Material(Shader.Find("ex2D/Alpha Blended")) { name = name };
            if (meshRenderer.sharedMaterial == null) meshRenderer.sharedMaterial = meshRenderer.material;
        }
        ForceUpdateMesh(filter.mesh);
    }

    void UpdateRendererSize()
    {
        Renderer r = renderer;
        if (r == null) return;
        Rect rect = boundingRect;
        r.size = new Vector3(rect.width, rect.height, 0f);
    }

    void UpdateRendererEnabled()
    {
        Renderer r = renderer;
        if (r != null) r.enabled = enabled;
    }
}
