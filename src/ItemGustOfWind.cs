using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class ItemGustOfWind : ItemBase
{
    public float knockbackMultiplier = 3f;  // Not push back, "knock back"

    protected override void Awake()
    {
        base.Awake();
        itemType = ItemType.GustOfWind;
    }

    public override bool CanUseItem()
    {
        if (!base.CanUseItem())
        {
            return false;
        }

        // The gust cannot be used while another item is active.
        return (GameRoot.PlayerMain.activeItem == null);
    }

    override public void Activate()
    {
        base.Activate();

        GameRoot.PlayerMain.activeItem = null;

        StartCoroutine(KnockbackCoroutine());
    }

    IEnumerator KnockbackCoroutine()
    {
        ItemEffectGustOfWind effect = GameRoot.PlayerMain.gustOfWindEffect;
        effect.Run();

        GameRoot.CameraShake.Begin(1f, 5f, 50f);

        // Enemies that spawn after activation are not on this snapshot and are not knocked back.
        List<Enemy> needsKnockBack = new List<Enemy>(GameRoot.EnemySpawnerMain.living);
        while (needsKnockBack.Count > 0 && GameRoot.PlayerMain.health.number > 0)
        {
            float waveFrontX = effect.GetWaveFrontXPos();

            // Kind of a brute force approach, but the list never gets that long.

            for (int i=0; i<needsKnockBack.Count; ++i)
            {
                Enemy enemy = needsKnockBack[i];

                // An enemy destroyed before the wave front reaches it is dropped from the list.
                if (enemy == null)
                {
                    needsKnockBack.RemoveAt(i--);
                    continue;
                }

                // Kill jumpers in any case...
                bool removeEnemy = enemy.IsJumper;

                // Criterion may be slightly tighter (or not - leftovers are left over, but not a big deal...)
                bool knockbackEnemy = enemy.transform.GetX() < waveFrontX + 150f;

                if (removeEnemy || knockbackEnemy)
                {
                    if (knockbackEnemy)
                    {
                        GameRoot.CameraShake.Begin();
                        enemy.Knockback(knockbackMultiplier);
                    }

                    needsKnockBack.Remove(enemy);
                    // Stepping i back after Remove keeps the loop from skipping the element that
                    // shifted into this slot.
                    --i;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

        while (effect.IsRunning() && GameRoot.PlayerMain.health.number > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        Destroy(this.gameObject);
    }
}
