using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class ItemLightning : ItemBase
{
    public GameObject boltEffectPrefab;
    public GameObject hitEffectPrefab;
    public Vector3 effectOffset = new Vector3(0f, 0f, -1f);// Just to keep it in-front-of.
    public AudioSource lightningClip;
    public int strikes = 4;
    public float delayBetweenStrikes = 0.3f;

    protected override void Awake()
    {
        base.Awake();
        itemType = ItemType.Lightning;
    }

    public override bool CanUseItem()
    {
        if (!base.CanUseItem())
        {
            return false;
        }

        // Requires at least one enemy on screen that DoStrikes can target, so jumpers do not count.
        bool hasTarget = false;
        foreach (Enemy enemy in GameRoot.EnemySpawnerMain.living)
        {
            if (!enemy.IsOffscreen() && !enemy.IsJumper)
            {
                hasTarget = true;
                break;
            }
        }
        return hasTarget;
    }

    override public void Activate()
    {
        base.Activate();

        GameRoot.PlayerMain.activeItem = null;

        StartCoroutine(DoStrikes_Coroutine());
    }

    IEnumerator DoStrikes_Coroutine()
    {
        List<Enemy> enemiesToKill = new List<Enemy>();
        foreach (Enemy enemy in GameRoot.EnemySpawnerMain.living)
        {
            if (!enemy.IsOffscreen() && !enemy.IsJumper)
            {
                enemiesToKill.Add(enemy);
            }
        }

        // Sorted by x before trimming, so the strikes go to the leftmost on-screen enemies.
        enemiesToKill.Sort(delegate(Enemy x, Enemy y) {
            return (int)x.transform.position.x - (int)y.transform.position.x;
        });

        if (enemiesToKill.Count > 0)
        {
            NGUITools.PlaySound(lightningClip.clip, lightningClip.volume, lightningClip.pitch);

            // If there are more enemies than strikes, pare down that list...
            if (enemiesToKill.Count > strikes)
            {
                enemiesToKill.RemoveRange(strikes, enemiesToKill.Count - strikes);
            }

            // However we got here, shuffle them...
            for (int i = 0; i < enemiesToKill.Count; ++i)
            {
                Enemy temp = enemiesToKill[i];
                int rand = Random.Range(0, enemiesToKill.Count);
                // Biting enemies are never swapped, so they keep the place the sort gave them
                // while the rest are shuffled.
                if (temp.IsBiting || enemiesToKill[rand].IsBiting)
                {
                    continue;
                }
                enemiesToKill[i] = enemiesToKill[rand];
                enemiesToKill[rand] = temp;
            }

            // First, stop any biting...
            for (int i = 0; i < enemiesToKill.Count; ++i)
            {
                // Biting is turned off for every target before the first strike, so none of them
                // can bite during the delays.
                enemiesToKill[i].canBite = false;
            }

            // Let's try this: Lock down the gameplay UI (since lightning is kind of a tease, and can't really
            // be cancelled...)
            GameRoot.HUD.ToggleAllGameplayButtons(false);

            // Start killing...
            int strikesToDo = enemiesToKill.Count;
            int strikesDone = 0;
            while (strikesDone < strikesToDo)
            {
                while (TimeManager.Paused)
                {
                    yield return null;
                }

                // If the next enemy is biting, strike instantly
                // If there's no spot to bite to, it's OK to move on to next strike since strikes array is in
                // sort order.
                if (strikesDone > 0 && !enemiesToKill[strikesDone].IsBiting)
                {
                    yield return new WaitForSeconds(delayBetweenStrikes);
                }

                if (boltEffectPrefab != null && enemiesToKill[strikesDone] != null)
                {
                    Instantiate(boltEffectPrefab, enemiesToKill[strikesDone].transform.position + effectOffset, Quaternion.identity);
                }

                if (hitEffectPrefab != null && enemiesToKill[strikesDone] != null)
                {
                    Instantiate(hitEffectPrefab, enemiesToKill[strikesDone].transform.position + effectOffset, Quaternion.identity);
                }

                GameRoot.CameraShake.Begin(0.2f, 14f, 300f);

                // A null entry still reaches KillEnemy. The null checks above only skip the visual
                // effects.
                GameRoot.EnemySpawnerMain.KillEnemy(enemiesToKill[strikesDone], strikesToDo, Enemy.eDeathType.Lightning);

                strikesDone++;
            }

            GameRoot.HUD.ToggleAllGameplayButtons(true);
        }

        Destroy(this.gameObject);
    }
}
