// Stand-in for ex2D's exScreenPosition: keeps an object at a screen point (pixels, origin bottom left).
using UnityEngine;

public class exScreenPosition : MonoBehaviour
{
    // The camera the point is measured against; Camera.main when empty.
    public Camera renderCamera;

    [SerializeField] float x_;
    [SerializeField] float y_;
    bool assigned;

    public float x
    {
        get { return x_; }
        set { x_ = value; assigned = true; Apply(); }
    }

    public float y
    {
        get { return y_; }
        set { y_ = value; assigned = true; Apply(); }
    }

    Camera Cam { get { return renderCamera != null ? renderCamera : Camera.main; } }

    void Awake()
    {
        // Until a point is given, the object stays where it was placed.
        Camera cam = Cam;
        if (!assigned && cam != null)
        {
            Vector3 p = cam.WorldToScreenPoint(transform.position);
            x_ = p.x;
            y_ = p.y;
        }
        assigned = true;
    }

    void LateUpdate()
    {
        Apply();
    }

    void Apply()
    {
        Camera cam = Cam;
        if (cam == null) return;
        Vector3 world = cam.ScreenToWorldPoint(new Vector3(x_, y_, 0f));
        transform.position = new Vector3(world.x, world.y, transform.position.z);
    }
}
