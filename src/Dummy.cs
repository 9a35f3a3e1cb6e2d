/*
 * An enemy that never moves and runs no per-frame logic. On Awake it grows its height from zero
 * back to its original Y scale, and on death it spawns blood and bones and then destroys itself at
 * once.
 */
using UnityEngine;
using System.Collections;

public class Dummy : Enemy {

    public float scaleSpeed = 10.0f;

    protected override void Awake()
    {
        base.Awake();

        StartCoroutine("SpawnScale");
    }

    public override void BeginMove(){}
    public override void BeginMove(bool jumpIn){}

    IEnumerator SpawnScale()
    {
        // The original height is saved before flattening so the ease has a target. With scaleSpeed
        // 10 at 60 fps, pct rises about 0.167 per frame, so the growth takes about six frames
        // after the 0.3 s pause.
        float yscale = transform.localScale.y;
        transform.localScale = new Vector3(transform.localScale.x, 0.0f, transform.localScale.z);
        yield return new WaitForSeconds(0.3f);
        float pct = 0.0f;
        while (pct < 1.0f)
        {
            transform.localScale = new Vector3(transform.localScale.x,
                                                Utilities.EaseInOutBackElastic(0.0f, yscale, pct),
                                                transform.localScale.z);

            // Clamp01 caps pct at 1 so the loop ends, but the last pass exits before easing at 1.
            pct = Mathf.Clamp01(pct + scaleSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        // This final set lands the height exactly on the eased end value.
        transform.localScale = new Vector3(transform.localScale.x,
                                            Utilities.EaseInOutBackElastic(0.0f, yscale, 1f),
                                            transform.localScale.z);
    }

    protected override IEnumerator DeathCoroutine()
    {
        SpawnBloodAndBones();
        Object.Destroy(gameObject);
        yield break;
    }

    /// <summary>
    /// The empty body with no base call means none of the inherited Update logic runs.
    /// </summary>
    protected override void Update()
    {

    }
}
