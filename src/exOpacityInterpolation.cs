/*
 * Drives the sprite's opacity along opacityCurve with period seconds per curve unit, starting at a
 * random offset. Because t never wraps, the curve's post-wrap mode decides values past one period.
 */
using System.Collections;
using UnityEngine;

public class exOpacityInterpolation : MonoBehaviour
{
	public AnimationCurve opacityCurve;

	public float period;

	private exSprite sprite;

	private void Awake()
	{
		if (period <= 0)
		{
			period = 1;
		}
		sprite = GetComponent<exSprite>();
		StartCoroutine(ChangeOpacity_Coroutine());
	}

	private IEnumerator ChangeOpacity_Coroutine()
	{
		float t = Random.Range(0, period);
		while (true)
		{
			if (sprite == null)
			{
				yield return null;
				continue;
			}
			sprite.opacity = opacityCurve.Evaluate(t / period);
			t += Time.deltaTime;
			yield return null;
		}
	}
}
