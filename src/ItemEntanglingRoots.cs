/*
 * Entangling-roots item. It can be used only if at least one living enemy passes
 * ItemEffectEntanglingRoots.CanEntangleEnemy. Activating it clears the player's active item, runs
 * the player's roots effect, and destroys the item once that effect stops running.
 */
using UnityEngine;
using System.Collections;

public class ItemEntanglingRoots : ItemBase
{
    protected override void Awake()
    {
        base.Awake();
        itemType = ItemType.Entangling;
    }

    public override bool CanUseItem()
    {
        if (!base.CanUseItem())
        {
            return false;
        }

        foreach (Enemy enemy in GameRoot.EnemySpawnerMain.living)
        {
            if (ItemEffectEntanglingRoots.CanEntangleEnemy(enemy))
            {
                return true;
            }
        }

        return false;
    }

    override public void Activate()
    {
        base.Activate();

        // Since activeItem is cleared here, the enemy cleanup in OnDestroy runs only if this item
        // is somehow the active one again.
        GameRoot.PlayerMain.activeItem = null;

        StartCoroutine(Entangle_Coroutine());
    }

    IEnumerator Entangle_Coroutine()
    {
        ItemEffectEntanglingRoots effect = GameRoot.PlayerMain.entanglingRootsEffect;
        effect.Run();

        while (effect.IsRunning())
        {
            yield return null;
        }

        Destroy(this.gameObject);
    }

    override protected void OnDestroy()
    {
        // The entangled flag is cleared on every living enemy only if the item was used and is
        // still the player's active item.
        if (used && GameRoot.PlayerMain != null && GameRoot.PlayerMain.activeItem == this)
        {
            foreach (Enemy enemy in GameRoot.EnemySpawnerMain.living)
            {
                enemy.entangled = false;
            }
        }
        base.OnDestroy();
    }
}
