/*
 * Base component for colored game objects. Awake finds the sprite among the children, preferring
 * the one next to the sprite animation, along with the UI widget and Animation. TrueColor keeps a
 * logical color and writes its ColorMapping render color to the sprite, or to the widget when
 * there is no sprite. It then raises OnColorChanged with the old and new values of both colors.
 * SpriteColor changes only what is drawn.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
    protected exSprite sprite;
    public exSpriteAnimation spriteAnimation;
    protected Animation animationCached;
    protected UIWidget widget;

    protected Color trueColor = Color.white;

    public delegate void ColorChangedHandler(Color previousSpriteColor, Color newSpriteColor, Color previousTrueColor, Color newTrueColor);
    public event ColorChangedHandler OnColorChanged;

    protected virtual void InvokeOnColorChanged(Color previousSpriteColor, Color newSpriteColor, Color previousTrueColor, Color trueColor)
    {
        if (OnColorChanged != null)
        {
            OnColorChanged(previousSpriteColor, newSpriteColor, previousTrueColor, trueColor);
        }
    }

    public Vector3 center
    {
        get
        {
            if (sprite != null && sprite != null)
            {
                return this.transform.position + new Vector3(sprite.boundingRect.center.x, sprite.boundingRect.center.y, 0f);
            }

            return this.transform.position;
        }
    }

    public Color TrueColor
    {
        get { return this.trueColor; }
        set
        {
            // With neither a sprite nor a widget the setter does nothing, so trueColor keeps its
            // old value. Setting an equal value also raises no event.
            if (sprite != null || widget != null)
            {
                if (trueColor != value)
                {
                    Color previousSpriteColor = Color.white;

                    if (sprite != null)
                    {
                        previousSpriteColor = sprite.color;
                    }
                    else if (widget != null)
                    {
                        previousSpriteColor = widget.color;
                    }

                    Color previousTrueColor = trueColor;
                    // The drawn color comes from ColorMapping, so the sprite or widget can show a
                    // different color from the one TrueColor returns.
                    Color spriteColor = GameRoot.ColorMapping.GetRenderColor(value);

                    trueColor = value;

                    if (sprite != null)
                    {
                        sprite.color = spriteColor;
                    }
                    else if (widget != null)
                    {
                        widget.color = spriteColor;
                    }

                    if (OnColorChanged != null)
                    {
                        InvokeOnColorChanged(previousSpriteColor, spriteColor, previousTrueColor, trueColor);
                    }
                }
            }
        }
    }

    public Color SpriteColor
    {
        get { return sprite == null ? Color.white : sprite.color; }
        set
        {
            // Writes only the sprite; trueColor and the event are left unchanged.
            if (sprite != null)
            {
                sprite.color = value;
            }
        }
    }

    protected virtual void Awake()
    {
        spriteAnimation = GetComponentInChildren<exSpriteAnimation>();

        if (spriteAnimation != null)
        {
            // The sprite is taken from the animation's object, so colors apply to the animated
            // sprite.
            sprite = spriteAnimation.GetComponent<exSprite>();
        }
        else
        {
            sprite = GetComponentInChildren<exSprite>();
        }

        widget = GetComponentInChildren<UIWidget>();
        animationCached = GetComponentInChildren<Animation>();
    }

    public Vector3 GetSpriteTopCenter()
    {
        // Adds the full renderer bounds height, twice the extents, above the transform position.
        // This needs a sprite.
        return this.transform.position + new Vector3(0f, sprite.renderer.bounds.extents.y * 2, 0f);
    }
}
