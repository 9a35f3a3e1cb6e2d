/*
 * Drives one on-screen item button. Assigning an item picks an atlas icon by item type (for the
 * wand, by exact render colour), turns the collider on and starts the intro coroutine, which
 * scales and tints the icon in. Update switches the icon between full and half opacity as the
 * item's usability changes. OnPress activates a usable item and runs the outro, where a copy of
 * the icon grows and fades away. _introDone and _doingOutro are shared by the coroutines, Hide and
 * OnPress: they block presses during animations and stop Hide from cutting off a running outro.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GameUI/InventoryButtonController")]
public class InventoryButtonController : MonoBehaviour
{
    public exSprite sprite;
    public ParticleSystem sparkles = null;
    public exSprite expandingSprite = null;

    private bool _introDone = false;

    /// <summary>
    /// Intro scale multiplier: it overshoots to 1.2 at 0.2 and settles at 1 by 0.3. The intro runs
    /// for whatever Utilities.GetDuration reports for this curve and multiplies baseScale by it
    /// each frame.
    /// </summary>
    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.2f, 1.2f), new Keyframe(0.3f, 1));
    /// <summary>
    /// Outro growth of expandingSprite, from 1x to 2x baseScale across its keys, while its opacity
    /// falls to zero.
    /// </summary>
    public AnimationCurve doneScaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 2.0f));

    public bool introDone { get { return _introDone; } set { _introDone = value; } }
    private bool _doingOutro = false;

    /// <summary>
    /// Last usability seen by Update. It starts false, so the first frame with a usable item writes
    /// full opacity.
    /// </summary>
    private bool wasUsable = false;
    /// <summary>
    /// The sprite's x scale as read in Awake. Both animations scale relative to it, and the intro
    /// ends by restoring it.
    /// </summary>
    private float baseScale = 1.0f;

    private ItemBase _item;
    public ItemBase item
    {
        get { return _item; }
        set
        {
            _item = value;
            if (_item)
            {
                // The colour test is an exact comparison, so a wand whose renderColor is not
                // exactly red, green or blue gets no named icon.
                string spriteName = string.Empty;
                switch (item.itemType)
                {
                    case ItemType.MagicWand:
                        if (_item.renderColor == Color.red)
                            spriteName = "slashRedIcon";
                        else if (_item.renderColor == Color.green)
                            spriteName = "slashGreenIcon";
                        else if (_item.renderColor == Color.blue)
                            spriteName = "slashBlueIcon";
                        break;
                    case ItemType.Shield:
                        spriteName = "shieldIcon";
                        break;
                    case ItemType.Pocketwatch:
                        spriteName = "slowIcon";
                        break;
                    case ItemType.Entangling:
                        spriteName = "trapIcon";
                        break;
                    case ItemType.GustOfWind:
                        spriteName = "gustIcon";
                        break;
                    case ItemType.RainbowBeam:
                        spriteName = "rainbowIcon";
                        break;
                    case ItemType.Lightning:
                        spriteName = "shockIcon";
                        break;
                }
                collider.enabled = true;
                // Stops any intro or outro still running on this component, so a newly assigned
                // item always restarts the intro; _doingOutro is cleared below for the same
                // reason.
                StopAllCoroutines();
                StartCoroutine(ItemIntro());
                sprite.enabled = true;
                int index = sprite.atlas.GetIndexByName(spriteName);
                sprite.SetSprite(sprite.atlas, index, true);
                // expandingSprite gets the same icon so the outro can show a growing copy of it.
                expandingSprite.SetSprite(sprite.atlas, index, true);
                _doingOutro = false;
                // The item is notified only after the icon, collider and flags are set up.
                _item.OnButtonEnabled(this);
            }
            else
            {
                // Clearing the item hides both sprites but leaves the collider in whatever state
                // it had.
                sprite.enabled = false;
                expandingSprite.enabled = false;
            }
        }
    }

    private void Awake()
    {
        // Reads the designer-set scale before either animation has changed it.
        baseScale = sprite.transform.localScale.x;
        wasUsable = false;
        expandingSprite.enabled = false;
    }

    public void Hide()
    {
        collider.enabled = false;
        // A running outro decides the sprites' final visibility itself when it ends, so they are
        // left alone here.
        if (!_doingOutro)
        {
            sprite.enabled = false;
            expandingSprite.enabled = false;
        }
    }

    private IEnumerator ItemIntro()
    {
        introDone = false;
        // Keeps the sprite's own RGB; only the alpha is chosen on each frame.
        Color finalColor = sprite.color;
        sparkles.Play();
        expandingSprite.enabled = false;
        float t = 0;

        float duration = Utilities.GetDuration(scaleCurve);
        while (t < duration)
        {
            t = Mathf.Clamp(t, 0, duration);
            float pct = t / duration;

            // Alpha follows CanUseItem on every frame, so an item that becomes usable mid-intro
            // ends at full opacity. The colour moves from white at pct 0 toward finalColor at pct
            // 1.
            finalColor.a = item != null && item.CanUseItem() ? 1.0f : 0.5f;
            sprite.color = Color.Lerp(Color.white, finalColor, pct);
            Utilities.SetUniformLocalScale(sprite.transform, baseScale * scaleCurve.Evaluate(t));

            yield return null;
            t += Time.deltaTime;
        }
        // The loop stops before t reaches duration, so the final colour and baseScale are set
        // exactly here.
        introDone = true;
        finalColor.a = item != null && item.CanUseItem() ? 1.0f : 0.5f;
        sprite.color = finalColor;
        Utilities.SetUniformLocalScale(sprite.transform, baseScale);
        sparkles.Stop();
    }

    private IEnumerator ItemOutro()
    {   
        _doingOutro = true;
        expandingSprite.enabled = true;
        expandingSprite.color = sprite.color;
        // The main icon survives the outro only while item.WasUsed is false; otherwise it fades
        // out together with the copy.
        bool spriteEnabledTarget = item != null && !item.WasUsed;
        // Clear drops particles left over from the intro before they are replayed.
        sparkles.Clear();
        sparkles.Play();
        float t = 0;
        float duration = Utilities.GetDuration(doneScaleCurve);
        while (t < duration)
        {
            t = Mathf.Clamp(t, 0, duration);
            float pct = t / duration;

            expandingSprite.opacity = 1.0f - pct;
            Utilities.SetUniformLocalScale(expandingSprite.transform, baseScale * doneScaleCurve.Evaluate(t));
            if (!spriteEnabledTarget)
            {
                sprite.opacity = 1.0f - pct;
            }
                        
            yield return null;
            t += Time.deltaTime;
        }
                
        expandingSprite.enabled = false;
        // Applies the visibility decided at the start of the outro.
        sprite.enabled = spriteEnabledTarget;
        sparkles.Stop();
        _doingOutro = false;
    }

    void Update()
    {
        if (item != null && sprite != null)
        {
            // Opacity is written only when CanUseItem changes, not on every frame.
            if (wasUsable != item.CanUseItem())
            {
                wasUsable = item.CanUseItem();
                sprite.opacity = wasUsable ? 1.0f : 0.5f;
            }
        }
    }

    void OnPress()
    {
        // All conditions must hold: the intro has finished, the icon is shown, the item is usable,
        // the game is not paused and no outro is running. _doingOutro is set at once, so further
        // presses are ignored until the outro ends.
        if (introDone && sprite.enabled && item != null && item.CanUseItem() && !TimeManager.Paused && !_doingOutro)
        {
            _doingOutro = true;
            // The creature reactions fire before the item's Activate.
            GameRoot.CreatureManager.Excited();
            GameRoot.CreatureManager.ItemUsed();
            item.Activate();
            StartCoroutine(ItemOutro());
        }
    }

    void OnDisable()
    {
        // Resets the button's own transform, not the sprite's, whenever the component is enabled
        // or disabled.
        transform.localScale = Vector3.one;
    }

    void OnEnable()
    {
        transform.localScale = Vector3.one;
    }
}
