/*
 * While the player's rainbow beam effect runs, every pulsePeriod it kills enemies within a random
 * fraction of the screen distance from the player to the right edge. Jumpers are skipped and any
 * Dummy is always included. Gameplay buttons stay disabled until the effect ends; the item then
 * re-enables them and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ItemRainbowBeam : ItemBase
{
    ItemEffectRainbowBeam effect;

    float screenPct;
    public float screenPctMin = 0.5f;
    public float screenPctMax = 0.8f;
    public float pulsePeriod = 0.15f;


    protected override void Awake()
    {
        base.Awake();
        itemType = ItemType.RainbowBeam;
    }

    public override void Activate()
    {
        base.Activate();
        StartCoroutine(DoBeam_Coroutine());
    }

    public override bool PreventsUseOfOtherItems()
    {
        return true;
    }

    IEnumerator DoBeam_Coroutine()
    {
        List<Enemy> enemiesToKill = new List<Enemy>();

        GameRoot.HUD.ToggleAllGameplayButtons(false);
        effect = GameRoot.PlayerMain.rainbowBeamEffect;
        effect.Run();

        Transform player = GameRoot.PlayerMain.transform;

        while(effect.IsRunning())
        {
            screenPct = Random.Range(screenPctMin, screenPctMax);
            Vector3 sPosPlayer = GameRoot.CameraMain.WorldToScreenPoint(player.position);
            // For example, with Screen.width 1024, the player at x 224 and screenPct 0.5, the
            // range is 400 pixels. Because the distance is absolute, enemies on the left within
            // that range are also hit.
            float killRangePxDistance = screenPct * (Screen.width - sPosPlayer.x);

            enemiesToKill.Clear();

            foreach (Enemy e in GameRoot.EnemySpawnerMain.living)
            {
                Vector3 sPosEnemy = GameRoot.CameraMain.WorldToScreenPoint(e.transform.position);
                float enemyDistance = Mathf.Abs(sPosPlayer.x - sPosEnemy.x);

                if ( (enemyDistance <= killRangePxDistance && !e.IsJumper) || e as Dummy != null)
                    enemiesToKill.Add(e);
            }

            foreach (Enemy e in enemiesToKill)
            {
                GameRoot.EnemySpawnerMain.KillEnemy(e, enemiesToKill.Count, Enemy.eDeathType.Normal);
            }

            yield return new WaitForSeconds(pulsePeriod);
        }

        GameRoot.HUD.ToggleAllGameplayButtons(true);
        Destroy(gameObject);
    }

    /// <summary>
    /// Cancels the effect's time request first, in case the item is destroyed while the beam is
    /// still running.
    /// </summary>
    protected override void OnDestroy()
    {
        if (effect != null)
        {
            effect.CancelTimeRequest();
        }

        base.OnDestroy();
    }
}
