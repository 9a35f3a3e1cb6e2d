/*
 * On each enable, moves the object from its Awake position rightward by relativeTargetX over
 * duration seconds. Its vertical offset is blended between two curves by a sine weight with a
 * random starting phase.
 */
using System.Collections;
using UnityEngine;

public class RandomScreenTransit : MonoBehaviour
{

	private Transform transformCached;
	private Vector3 startingPos;
	private Vector3 destPos;
	private float weight;
	private bool awoke;

	public AnimationCurve minRelativeYCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, -300));
	public AnimationCurve maxRelativeYCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 300));
	public float relativeTargetX = 2700f;
	public float duration = 1.5f;
	public float weightCycle = 0.5f;

	private void Awake()
	{
		transformCached = transform;
		startingPos = transformCached.position;
		awoke = true;
	}

	private void OnEnable()
	{
		if (!awoke)
		{
			return;
		}
		// Stops any earlier transit so only one coroutine drives the position.
		StopAllCoroutines();
		StartCoroutine(Transit());
	}

	private IEnumerator Transit()
	{
		weight = Random.Range(0, Mathf.PI * 2);
		transformCached.position = startingPos;
		// The loop exits once t reaches duration, so the final frame uses a pct just below 1.
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			t = Mathf.Clamp(t, 0, duration);
			float pct = t / duration;
			// The sine is mapped into 0..1 and shifts by weightCycle radians over the run. A
			// weight of 0 picks the min curve and 1 the max.
			transformCached.position = startingPos + OffsetAtPctAndWeight(pct, Mathf.Sin(weight + weightCycle * pct) * 0.5f + 0.5f);
			yield return null;
		}
	}

	private Vector3 OffsetAtPctAndWeight(float pct, float weight)
	{
		return new Vector3(pct * relativeTargetX, Mathf.Lerp(minRelativeYCurve.Evaluate(pct), maxRelativeYCurve.Evaluate(pct), weight));
	}
}
