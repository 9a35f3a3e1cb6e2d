using UnityEngine;

/// <summary>
/// This script has two sprites - Normal state sprite and either a HighLight sprite(on hover) or a Pressed sprite(on press).
/// </summary>
[AddComponentMenu("NGUI/UI/Double Image Button")]
[ExecuteInEditMode]
public class UIDoubleImageButton : MonoBehaviour 
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public UISprite pressedSecondarySprite;

    bool isPressed = false;

    public bool makePixelPerfectOnChanges = true;

    float alpha = 1f;
    public float Alpha
    {
        get { return alpha; }
        set
        {
            // Only the target's alpha is set; the secondary overlay keeps its own.
            if (alpha == value) return;
            alpha = value;
            target.alpha = alpha;
        }
    }
    
    public bool IsPressed
    {
        get { return isPressed; }
        set
        {
            // Equal values return early, so OnPress runs only on a change; OnPress ignores a
            // press while disabled, leaving isPressed unchanged.
            if (isPressed == value) return;
            OnPress(value);
        }
    }
	
	void Start ()
	{
		if (target == null)
		{
            target = GetComponentInChildren<UISprite>();
		}
        if (pressedSecondarySprite == null)
        {
			// Passing true includes inactive children, so an overlay that starts hidden is still
			// found.
			UISprite[] sprites = GetComponentsInChildren<UISprite> (true);
			foreach (UISprite childSprite in sprites)
			{
				//the first UISprite that isn't the target should be the pressed secondary sprite. 
				if (childSprite != target)
				{
					pressedSecondarySprite = childSprite;
					break;
				}
			}
        }
        // pressed secondary sprite should be always hidden fron the start
        if (pressedSecondarySprite != null)
		{
            pressedSecondarySprite.enabled = false;
		}
	}
	
	void OnHover (bool isOver)
	{		
		if (!enabled) return;
		if (target != null) 
		{
			target.spriteName = isOver ? hoverSprite : normalSprite;
            // MakePixelPerfect resizes the target to the newly chosen sprite, since the sprites
            // may differ in size.
            if (makePixelPerfectOnChanges)
            {
                target.MakePixelPerfect();
            } 
		}
	}

    void OnPress(bool pressed)
    {
		// A release still goes through while disabled, so OnDisable can clear the pressed look.
		if (!enabled && pressed) return;

        isPressed = pressed;
        if (target != null) 
		{
			target.spriteName = pressed ? pressedSprite : normalSprite;

            if (makePixelPerfectOnChanges)
            {
                target.MakePixelPerfect();
            } 
			//When the button is pressed (isPressed is true), show the pressed secondary sprite, else hide it
	        if (pressedSecondarySprite != null)
            {
                pressedSecondarySprite.enabled = pressed;
            }
        }
    }

	void OnTransit(bool inTransit)
	{
		if(!enabled) return;
		// A transit is shown the same as a press, overlay included.
		OnPress(inTransit);
	}

    void OnDisable()
    {
        OnPress(false);
    }
}
