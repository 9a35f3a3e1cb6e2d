/*
 * Colours a slider from sliderColor in Awake, in the editor as well as in play. The fill and thumb
 * take the colour, and the first child sprite whose name contains Background turns white. The
 * thumb's button colours keep sliderColor for idle and pressed, and go white on hover.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class TintSlider : MonoBehaviour
{
    public Color sliderColor = Color.red;
    private UISlider slider;
    private UISprite foreground;
    private UISprite background;
    private UISprite thumb;
    private UIButtonColor thumbColor;

    void Awake()
    {
        slider = GetComponent<UISlider>();

        foreground = slider.foreground.GetComponent<UISprite>();
        thumb = slider.thumb.GetComponent<UISprite>();
        thumbColor = slider.thumb.GetComponent<UIButtonColor>();

        UISprite[] sprites = GetComponentsInChildren<UISprite>(true);

        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Contains("Background"))
            {
                background = sprite;
                break;
            }
        }
        
        foreground.color = sliderColor;
        if (background != null) background.color = Color.white;
        thumb.color = sliderColor;
        thumbColor.defaultColor = thumb.color;
        thumbColor.hover = Color.white;
        thumbColor.pressed = thumb.color;
    }
}
