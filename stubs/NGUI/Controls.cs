// Stand-in for NGUI's input controls: UISlider, UIPopupList, UIInput.
using System.Collections.Generic;
using UnityEngine;

// A 0..1 value. Setting it to a new value (stepped when numberOfSteps > 1) sizes the foreground and
// places the thumb along the direction, sends functionName to eventReceiver with the value and calls
// onValueChange. Start sends the starting value once.
public class UISlider : MonoBehaviour
{
    public enum Direction { Horizontal, Vertical }

    public delegate void OnValueChange(float val);

    public Transform foreground;
    public Transform thumb;
    public Direction direction = Direction.Horizontal;
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
    public int numberOfSteps;
    public OnValueChange onValueChange;
    // The foreground's scale at 1; its scale when first used if left at zero.
    public Vector2 fullSize = Vector2.zero;

    [SerializeField] float rawValue = 1f;

    Vector3 mStart;
    bool mInit;

    public float sliderValue
    {
        get { return Stepped(rawValue); }
        set { Set(value, false); }
    }

    void Start() { Set(rawValue, true); }

    void Init()
    {
        if (mInit) return;
        mInit = true;
        if (foreground != null)
        {
            if (fullSize == Vector2.zero) fullSize = foreground.localScale;
            mStart = foreground.localPosition;
        }
    }

    float Stepped(float v)
    {
        v = Mathf.Clamp01(v);
        if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
        return v;
    }

    void Set(float input, bool force)
    {
        Init();
        float before = Stepped(rawValue);
        rawValue = Mathf.Clamp01(input);
        float val = Stepped(rawValue);
        if (!force && val == before) return;

        if (foreground != null)
        {
            Vector3 s = foreground.localScale;
            if (direction == Direction.Horizontal) { s.x = fullSize.x * val; s.y = fullSize.y; }
            else { s.x = fullSize.x; s.y = fullSize.y * val; }
            foreground.localScale = s;
            if (thumb != null)
            {
                Vector3 p = thumb.localPosition;
                if (direction == Direction.Horizontal) p.x = mStart.x + fullSize.x * val;
                else p.y = mStart.y + fullSize.y * val;
                thumb.localPosition = p;
            }
        }

        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, val, SendMessageOptions.DontRequireReceiver);
        if (onValueChange != null) onValueChange(val);
    }
}

// A choice among items. Setting selection to a different item shows it on textLabel, sends
// functionName to eventReceiver with the item and calls onSelectionChange. A click opens the list:
// a child "List" with one button per item, named by it; a click on one selects it and closes the list.
public class UIPopupList : MonoBehaviour
{
    public delegate void OnSelectionChange(string item);

    public List<string> items = new List<string>();
    public UILabel textLabel;
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";
    public OnSelectionChange onSelectionChange;

    [SerializeField] string mSelectedItem;

    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (textLabel != null) textLabel.text = value;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
            if (onSelectionChange != null) onSelectionChange(mSelectedItem);
        }
    }

    GameObject mChild;

    void OnClick()
    {
        if (mChild != null) { Close(); return; }
        mChild = new GameObject("List");
        mChild.transform.parent = transform;
        mChild.transform.localPosition = Vector3.zero;
        for (int i = 0; i < items.Count; i++)
        {
            var item = new GameObject(items[i]);
            item.transform.parent = mChild.transform;
            item.transform.localPosition = new Vector3(0f, -(i + 1), 0f);
            item.AddComponent<BoxCollider>();
            item.AddComponent<UILabel>().text = items[i];
            var message = item.AddComponent<UIButtonMessage>();
            message.target = gameObject;
            message.functionName = "OnItemClick";
        }
    }

    void OnItemClick(GameObject item)
    {
        selection = item.name;
        Close();
    }

    void Close()
    {
        Destroy(mChild);
        mChild = null;
    }
}

// A text field. text is shown on its label (the first label under it when none is given);
// selected means it is UICamera's selected object, the one keys go to.
public class UIInput : MonoBehaviour
{
    public UILabel label;

    [SerializeField] string mText = "";

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            UILabel l = Label;
            if (l != null) l.text = mText;
        }
    }

    public bool selected
    {
        get { return UICamera.selectedObject == gameObject; }
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
        }
    }

    UILabel Label
    {
        get
        {
            if (label == null) label = GetComponentInChildren<UILabel>();
            return label;
        }
    }
}
