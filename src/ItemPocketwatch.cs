/*
 * Slows enemy time instead of global time. It fades the enemies' time scale from 1 to effectScale
 * over timeScaleFade, holds for effectDuration, fades back, then destroys itself. CanUseItem
 * refuses while the enemies' scale is not 1, so effects cannot overlap, and OnDestroy restores the
 * scale if the item is destroyed mid-effect.
 */
using UnityEngine;
using System.Collections;

public class ItemPocketwatch : ItemBase
{
    public float effectDuration = 3f;
    public float effectScale = 0.5f;
    public float timeScaleFade = 0.2f;

    /// <summary>
    /// With the defaults, the total is 3 + 0.2 * 2 = 3.4 seconds.
    /// </summary>
    public float totalDuration
    {
        get
        {
            return effectDuration + timeScaleFade * 2f;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        itemType = ItemType.Pocketwatch;
    }

    public override bool CanUseItem()
    {
        if (!base.CanUseItem())
            return false;

        return GameRoot.EnemySpawnerMain.timeScale == 1f;
    }

    public override void Activate()
    {
        base.Activate();
        GameRoot.PlayerMain.pocketwatchEffect.Run();
        GameRoot.PlayerMain.activeItem = null;
        StartCoroutine(MonitorTimeDilation_Coroutine());
    }

    IEnumerator MonitorTimeDilation_Coroutine()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.Play();
        source.volume = 1f;

        float t = 0f;
        while (t < timeScaleFade)
        {
            t += Time.deltaTime;
            // The clamp makes the last fade step land exactly on effectScale. For example, at t =
            // 0.1 with the defaults the scale is 0.75.
            t = Mathf.Min(t, timeScaleFade);
            float timeScale = Mathf.Lerp(1f, effectScale, t / timeScaleFade);
            GameRoot.EnemySpawnerMain.ChangeTimeScaleForEnemies(timeScale);
            // The pitch follows only the fade-in, so it stays at effectScale for the rest of the
            // sound.
            source.pitch = timeScale;
            yield return null;
        }

        GameRoot.EnemySpawnerMain.ChangeTimeScaleForEnemies(effectScale);
        yield return new WaitForSeconds(effectDuration);

        t = 0f;
        while (t < timeScaleFade)
        {
            t += Time.deltaTime;
            t = Mathf.Min(t, timeScaleFade);
            float timeScale = Mathf.Lerp(effectScale, 1f, t / timeScaleFade);
            GameRoot.EnemySpawnerMain.ChangeTimeScaleForEnemies(timeScale);
            // Volume falls from 1 to 0 during the fade back, reaching silence at the last frame.
            source.volume = 1f - t / timeScaleFade;
            yield return null;
        }

        source.Stop();

        GameRoot.EnemySpawnerMain.ChangeTimeScaleForEnemies(1f);
        Destroy(this.gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Restores normal enemy time if the item was used and destroyed before the fade back
        // finished.
        if (used && GameRoot.EnemySpawnerMain.timeScale != 1f)
        {
            GameRoot.EnemySpawnerMain.ChangeTimeScaleForEnemies(1f);
        }
    }
}
