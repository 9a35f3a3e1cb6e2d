/*
 * A floating label that moves from a spawn point to one of the HUD's score end points, then fades
 * out and destroys itself. Two static counters are shared by all instances: spawnedCount counts
 * texts launched by Go and not yet destroyed, and maxSpawn picks the next end point, growing with
 * spawnedCount and going back to 0 only when the count does. For example, three texts in a row use
 * end points 0, 1 and 2, even if the first is gone before the third starts.
 */
using UnityEngine;

/// <summary>
/// Represents a single UI element within the game.
/// </summary>

[AddComponentMenu("GameUI/PerfectMatchText")]
public class PerfectMatchText : MonoBehaviour
{
	public const float cDefaultTweenDuration = 0.25f;

	private static int maxSpawn = 0;
	private static int spawnedCount = 0;

	private static Transform _spawnPoint;

	public UILabel label;
	public float time = 1;
	public float tweenDuration = cDefaultTweenDuration;
	public Vector3? spawnPosition = null;

	private Transform spawnPoint
	{
		get
		{
			if (_spawnPoint == null)
				_spawnPoint = GameRoot.DynamicUI.transform.Find("ScoreStart");
			return _spawnPoint;
		}
	}

	public Color color
	{
		get
		{
			return label == null ? Color.white : label.color;
		}
		set
		{
			if (label != null)
				label.color = value;

		}
	}

	public string text
	{
		get
		{
			return label == null ? string.Empty : label.text;
		}
		set
		{
			if (label != null)
				label.text = value;
		}
	}

	private PennerTween tween;
	private bool spawned;

	void Awake()
	{
		label = GetComponent<UILabel>();
		// Once maxSpawn has reached the number of end points, the new text is disabled and
		// destroyed, so Go returns at once.
		if (maxSpawn >= 0 && maxSpawn < GameRoot.HUD.scoreEndPoints.Count)
		{
			GameRoot.HUD.UpdateScoreTextEndPoints();
		}
		else
		{
			enabled = false;
			Destroy(gameObject);
		}
	}

	public void Go()
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;

		Transform newEnd = GameRoot.HUD.scoreEndPoints[maxSpawn];

		// The scale is kept across reparenting under DynamicUI.
		Vector3 scale = transform.localScale;
		transform.parent = GameRoot.DynamicUI.transform;
		transform.localScale = scale;
		// spawnPosition wins when set; otherwise the cached ScoreStart transform under DynamicUI
		// is used.
		transform.position = (spawnPosition != null && spawnPosition.HasValue) ? spawnPosition.GetValueOrDefault() : spawnPoint.position;

		tween = PennerTween.Begin(gameObject, new PennerTweenOptions { duration = tweenDuration, useWorldSpace = true, useCurrentPositionAsStartValue = true, endValue = newEnd.position, useRealTime = true });
		StartCoroutine(Fade());

		spawnedCount++;
		spawned = true;
		maxSpawn = Mathf.Max(maxSpawn, spawnedCount);
	}

	System.Collections.IEnumerator Fade()
	{
		// The fade starts only once tween reads as null.
		while (tween != null)
		{
			yield return null;
		}

		float t = 0;
		while (t <= time)
		{
			t += Time.deltaTime;
				// Alpha falls linearly from 1 over time seconds of scaled time; with time 1 and
				// 0.25 s frames it reads 0.75, 0.5 and 0.25 over the first three frames.
				label.alpha = 1.0f - (t / time);
			yield return null;
		}

		Destroy(transform.gameObject);
	}

	void OnDisable()
	{
		// Disabling also destroys, so a hidden text never comes back.
		Destroy(transform.gameObject);
	}

	void OnDestroy()
	{
		// Only a text that Go counted is taken off the count.
		if (!spawned)
			return;
		// Only removing the last counted text resets maxSpawn to the first end point.
		spawnedCount--;
		if (spawnedCount == 0)
		{
			maxSpawn = 0;
		}
	}
}
