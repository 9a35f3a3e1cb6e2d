/*
 * Replays each listed particle system at random intervals drawn from minMaxPeriod. Each system's
 * timer pauses while its object is inactive in the hierarchy.
 */
using System.Collections;
using UnityEngine;

public class ParticleEmissionRandomizer : MonoBehaviour
{

	public ParticleSystem[] particleSystems;
	public Vector2 minMaxPeriod;

	private void Awake()
	{
		foreach (ParticleSystem ps in particleSystems)
		{
			StartCoroutine(EmitRandomly_Coroutine(ps));
		}
	}

	private IEnumerator EmitRandomly_Coroutine(ParticleSystem ps)
	{
		while (true)
		{
			while (!ps.gameObject.activeInHierarchy)
			{
				yield return null;
			}
			yield return new WaitForSeconds(Random.Range(minMaxPeriod.x, minMaxPeriod.y));
			ps.Play();
		}
	}
}
