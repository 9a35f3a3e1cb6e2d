/*
 * A shield that can be used only while the player is unshielded; activation runs the shield
 * effect, marks the player shielded, clears the active item and destroys the item at once.
 */
using UnityEngine;

public class ItemShield : ItemBase
{
    protected override void Awake()
    {
        base.Awake();
        itemType = ItemType.Shield;
    }

    public override bool CanUseItem()
    {
        if (!base.CanUseItem())
            return false;

        return !GameRoot.PlayerMain.IsShielded;
    }

    public override void Activate()
    {
        base.Activate();
        GameRoot.PlayerMain.activeItem = null;
        ItemEffectShield effect = GameRoot.PlayerMain.shieldEffect;
        effect.Run();
        GameRoot.PlayerMain.IsShielded = true;
        Destroy(this.gameObject);
    }
}
