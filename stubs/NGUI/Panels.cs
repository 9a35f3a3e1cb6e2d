// Stand-in for NGUI's containers and cameras: UIPanel, UIRoot, UICamera, UIGrid, UIViewport, UIDraggableCamera.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    // Centre x, y and size x, y of the clipping rectangle; nothing is clipped here.
    public Vector4 clipRange = Vector4.zero;
}

// Scales itself to 2 / height each frame, so the UI is `height` units tall for a UI camera of
// orthographicSize 1. The game drives manualHeight (ScalingEnforcer), so the root is manual unless
// automatic is set, which follows Screen.height within the limits.
public class UIRoot : MonoBehaviour
{
    public bool automatic;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public int activeHeight
    {
        get { return automatic ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight; }
    }

    void Awake() { Rescale(); }
    void Update() { Rescale(); }

    void Rescale()
    {
        int h = activeHeight;
        if (h <= 0) return;
        float size = 2f / h;
        if (transform.localScale != new Vector3(size, size, size)) transform.localScale = new Vector3(size, size, size);
    }
}

// The UI camera. Its event part (raycasts, touches) is the host's: it sends OnPress/OnClick/OnKey
// to the objects it names. What stays here is the camera and the selection.
public class UICamera : MonoBehaviour
{
    static GameObject mSelected;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    // The object keys go to. Changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// Lays its children out in cells, ordered by name, cellWidth apart along the arrangement and
// cellHeight down (y negative) each maxPerLine. Inactive children take their cells too.
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;
    // Kept for the Inspector: the children are always placed in name order.
    public bool sorted;

    void Start() { Reposition(); }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        List<Transform> children = transform.Cast<Transform>().OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

// Fits this object's camera to the screen rectangle between topLeft and bottomRight as the source
// camera sees them, with orthographicSize = fullSize x that rectangle's share of the screen height.
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    void LateUpdate() { EnforceSize(); }

    public void EnforceSize()
    {
        Camera cam = GetComponent<Camera>();
        Camera source = sourceCamera != null ? sourceCamera : Camera.main;
        if (cam == null || source == null || topLeft == null || bottomRight == null) return;
        Vector3 tl = source.WorldToScreenPoint(topLeft.position);
        Vector3 br = source.WorldToScreenPoint(bottomRight.position);
        float w = br.x - tl.x, h = tl.y - br.y;
        if (w <= 0f || h <= 0f) return;
        cam.rect = new Rect(tl.x / Screen.width, br.y / Screen.height, w / Screen.width, h / Screen.height);
        cam.orthographicSize = fullSize * cam.rect.height;
    }
}

// A camera that scrolls over the widgets under rootForBounds. Its view is its camera's
// orthographic rectangle (orthographicSize high each way from its position, times aspect across).
public class UIDraggableCamera : MonoBehaviour
{
    public Transform rootForBounds;
    Bounds mBounds;
    bool mHaveBounds;

    void Start() { UpdateBounds(); }

    // Measures the widgets under rootForBounds, in world space.
    public void UpdateBounds()
    {
        if (rootForBounds == null) return;
        mBounds = NGUIMath.CalculateAbsoluteWidgetBounds(rootForBounds);
        mHaveBounds = true;
    }

    // Moves the camera so its view stays within the widgets (or holds them all when they are smaller
    // than the view): at once, or by a spring. True when it had to move.
    public bool ConstrainToBounds(bool immediate)
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null || rootForBounds == null) return false;
        if (!mHaveBounds) UpdateBounds();
        Vector3 p = transform.position;
        float halfH = cam.orthographicSize, halfW = cam.orthographicSize * cam.aspect;
        Vector2 move = NGUIMath.ConstrainRect(
            new Vector2(mBounds.min.x, mBounds.min.y), new Vector2(mBounds.max.x, mBounds.max.y),
            new Vector2(p.x - halfW, p.y - halfH), new Vector2(p.x + halfW, p.y + halfH));
        if (move == Vector2.zero) return false;
        Vector3 target = p + new Vector3(move.x, move.y, 0f);
        if (immediate) transform.position = target;
        else SpringPosition.Begin(gameObject, transform.parent != null ? transform.parent.InverseTransformPoint(target) : target, 13f);
        return true;
    }
}
