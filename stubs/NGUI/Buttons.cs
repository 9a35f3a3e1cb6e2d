// Stand-in for NGUI's button scripts: UIButtonColor, UIButton, UIButtonOffset, UIButtonScale, UIButtonSound, UIImageButton, UIButtonMessage; they react to the OnHover/OnPress/OnClick messages the host sends.
using System.Collections.Generic;
using UnityEngine;

// Colours the widget on tweenTarget (this object if none): hover while hovered, pressed while
// pressed, else its own colour (defaultColor, read when first needed). Colours change at once.
public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
    public Color pressed = Color.grey;
    public float duration = 0.2f;

    protected Color mColor;
    protected bool mStarted;
    protected bool mHighlighted;

    public Color defaultColor
    {
        get { Init(); return mColor; }
        set { Init(); mColor = value; }
    }

    protected void Init()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        mColor = w != null ? w.color : Color.white;
    }

    protected void SetColor(Color c)
    {
        if (tweenTarget == null) return;
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        if (w != null) w.color = c;
    }

    void Start() { Init(); }

    protected virtual void OnDisable()
    {
        if (mStarted) SetColor(mColor);
    }

    public virtual void OnHover(bool isOver)
    {
        if (!enabled) return;
        Init();
        SetColor(isOver ? hover : mColor);
        mHighlighted = isOver;
    }

    public virtual void OnPress(bool isPressed)
    {
        if (!enabled) return;
        Init();
        SetColor(isPressed ? pressed : (mHighlighted ? hover : mColor));
    }
}

// A button is enabled while its collider is: isEnabled switches the collider (so the host must not
// click an object whose collider is off) and shows disabledColor when off.
public class UIButton : UIButtonColor
{
    public Color disabledColor = Color.grey;

    readonly Dictionary<UILabel, Color> mLabelColors = new Dictionary<UILabel, Color>();

    public bool isEnabled
    {
        get { Collider col = collider; return col != null && col.enabled; }
        set
        {
            Collider col = collider;
            if (col == null || col.enabled == value) return;
            col.enabled = value;
            UpdateColor(value, false);
        }
    }

    void OnEnable()
    {
        if (!isEnabled) UpdateColor(false, true);
    }

    public override void OnHover(bool isOver) { if (isEnabled) base.OnHover(isOver); }
    public override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }

    // The target widget takes its own colour when enabled, disabledColor when not.
    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        Init();
        SetColor(shouldBeEnabled ? mColor : disabledColor);
    }

    // The labels under the button take their own colours when enabled, disabledColor when not.
    public void UpdateTextColor(bool shouldBeEnabled, bool immediate)
    {
        foreach (UILabel label in GetComponentsInChildren<UILabel>(true))
        {
            if (!mLabelColors.ContainsKey(label)) mLabelColors[label] = label.color;
            label.color = shouldBeEnabled ? mLabelColors[label] : disabledColor;
        }
    }
}

// Moves tweenTarget (this object if none) by hover / pressed from where it rests, at once.
public class UIButtonOffset : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = Vector3.zero;
    public Vector3 pressed = new Vector3(2f, -2f, 0f);
    public float duration = 0.2f;

    Vector3 mPos;
    bool mStarted, mHighlighted;

    void Init()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = transform;
        mPos = tweenTarget.localPosition;
    }

    void Start() { Init(); }

    void OnDisable()
    {
        if (mStarted && tweenTarget != null) tweenTarget.localPosition = mPos;
    }

    void OnPress(bool isPressed)
    {
        if (!enabled) return;
        Init();
        tweenTarget.localPosition = isPressed ? mPos + pressed : (mHighlighted ? mPos + hover : mPos);
    }

    void OnHover(bool isOver)
    {
        if (!enabled) return;
        Init();
        tweenTarget.localPosition = isOver ? mPos + hover : mPos;
        mHighlighted = isOver;
    }
}

// Scales tweenTarget (this object if none) by hover / pressed from its resting scale, at once.
public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;

    Vector3 mScale;
    bool mStarted, mHighlighted;

    void Init()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = transform;
        mScale = tweenTarget.localScale;
    }

    void Start() { Init(); }

    void OnDisable()
    {
        if (mStarted && tweenTarget != null) tweenTarget.localScale = mScale;
    }

    void OnPress(bool isPressed)
    {
        if (!enabled) return;
        Init();
        tweenTarget.localScale = isPressed ? Vector3.Scale(mScale, pressed) : (mHighlighted ? Vector3.Scale(mScale, hover) : mScale);
    }

    void OnHover(bool isOver)
    {
        if (!enabled) return;
        Init();
        tweenTarget.localScale = isOver ? Vector3.Scale(mScale, hover) : mScale;
        mHighlighted = isOver;
    }
}

// Plays its clip (through NGUITools.PlaySound) on its trigger.
public class UIButtonSound : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease }

    public AudioClip audioClip;
    public Trigger trigger = Trigger.OnClick;
    public float volume = 1f;
    public float pitch = 1f;

    void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
            NGUITools.PlaySound(audioClip, volume, pitch);
    }

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
            NGUITools.PlaySound(audioClip, volume, pitch);
    }

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) NGUITools.PlaySound(audioClip, volume, pitch);
    }
}

// Swaps the target sprite's name: pressedSprite while pressed, hoverSprite while hovered, else normalSprite.
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;

    void Awake()
    {
        if (target == null) target = GetComponentInChildren<UISprite>();
    }

    void OnEnable() { Show(normalSprite); }

    void OnHover(bool isOver)
    {
        if (enabled) Show(isOver ? hoverSprite : normalSprite);
    }

    void OnPress(bool pressed)
    {
        if (enabled) Show(pressed ? pressedSprite : normalSprite);
    }

    void Show(string spriteName)
    {
        if (target == null || string.IsNullOrEmpty(spriteName)) return;
        target.spriteName = spriteName;
        target.MakePixelPerfect();
    }
}

// On its trigger, sends functionName to target (this object if none) with this button's GameObject.
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
    }

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
    }

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick) Send();
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
