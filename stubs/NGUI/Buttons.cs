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

// NGUI's press effects on a button (offset, scale, sound): the game only turns them on and off.
public class UIButtonOffset : MonoBehaviour { }

public class UIButtonScale : MonoBehaviour { }

public class UIButtonSound : MonoBehaviour { }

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
