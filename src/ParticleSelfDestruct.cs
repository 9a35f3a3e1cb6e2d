/*
 * Moves each effect under one shared root object and destroys it on the first frame when no child
 * particle system is alive and any positive timeToLive has passed.
 */
using UnityEngine;

public class ParticleSelfDestruct : MonoBehaviour
{
	public float timeToLive;
	
	private float aliveTime;
	
	protected ParticleSystem[] particleSystemRefs;
	private static Transform effectRootTransform;

	protected virtual void Awake()
	{
		particleSystemRefs = GetComponentsInChildren<ParticleSystem>();
		
		if (effectRootTransform == null)
		{
			GameObject effectRootGameObject = new GameObject("EffectRoot");
			effectRootTransform = effectRootGameObject.transform;
		}
		
		transform.parent = effectRootTransform;
	}
	
	public virtual void Update()
	{
		aliveTime += Time.deltaTime;
		
		bool shouldKeep = false;
		// With no particle systems, or only destroyed ones, nothing sets shouldKeep and the object
		// is destroyed on its first Update.
		for (int i = 0; i < particleSystemRefs.Length; ++i)
		{
			if (particleSystemRefs[i] != null)
			{
				if (particleSystemRefs[i].IsAlive() == true || ((aliveTime <= timeToLive) && (timeToLive > 0.0f)))
				{
					shouldKeep = true;
					break;
				}
			}
		}
		
		if (!shouldKeep)
		{
			Destroy(gameObject);
		}
	}
}
