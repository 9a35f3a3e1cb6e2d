using UnityEngine;
using System;
using System.Collections;

public class CameraShake : MonoBehaviour 
{
	public float defaultStrength = 50f;
	public float defaultTime = 3f;
	public float defaultMagnitude = 0.3f;
	
	public bool onlyAlongXY;
	
	private float time;
	private float magnitude;
	private float strength;
	
	private bool shaking;
	
	private Vector3 unshookPosition;
	private Vector3 targetOffset;
	
	public bool IsShaking 
	{
		get
		{
			return shaking;
		}
	}
	
	private IEnumerator TestShake_Coroutine()
	{
		while(true) 
		{
			if(!shaking) 
			{
				Begin(defaultTime, defaultMagnitude, defaultStrength);

				while(shaking) {
					yield return null;
				}

				yield return new WaitForSeconds(
					UnityEngine.Random.Range(1f,4f));
			}
		}		
	}
	
	public void Stop()
	{
		// The shake ends once the current spring settles, then eases back to rest.
		time = 0f;
	}
	
	public void Begin()
	{
		Begin(defaultTime, defaultMagnitude, defaultStrength);
	}
	
	/// <summary>
	/// Activates the camera shake effect
	/// </summary>
	/// <param name="time">how long the effect remains on</param>
	/// <param name="magnitude">how far the shake offset can vary</param>
	public void Begin(float time, float magnitude, float strength)
	{
		// Rest position is captured only when idle, so a Begin during a shake still returns to the
		// original spot; the running shake stops, so only one moves the camera.
		if(!shaking) {
			unshookPosition = this.transform.position;
		}

		this.time = time;
		this.magnitude = magnitude;
		this.strength = strength;
		
		StopCoroutine("Shake_Coroutine");
		StartCoroutine("Shake_Coroutine");		
	}
	
	private IEnumerator Shake_Coroutine() 
	{
		shaking = true;
		SpringPosition sp = null;
		
		float t = 0f;
		// A negative time shakes until Stop is called.
		while (t <= time || time < 0f) 
		{
			targetOffset = Vector3.zero;
			
			if(onlyAlongXY) 
			{
				// insideUnitCircle is a Vector2, so the z offset stays 0.
				targetOffset = UnityEngine.Random.insideUnitCircle * magnitude;
			}
			else 
			{
				targetOffset = UnityEngine.Random.insideUnitSphere * magnitude;
			}
			
			sp = SpringPosition.Begin(this.gameObject, 
				unshookPosition + targetOffset, strength);
				
			// Time advances only while the spring moves, so each target is reached before the next
			// is picked.
			while(sp.enabled) 
			{
				t += Time.deltaTime;
				yield return null;				
			}
		}
		
		// go to the original position
		sp = SpringPosition.Begin(this.gameObject, 
			unshookPosition, strength);

		while(sp.enabled) {
			yield return null;				
		}
			
		// Cleared only after the camera is back at rest.
		shaking = false;
	}
	
	private IEnumerator RestorePosition_Coroutine() 
	{
		while(true) {
			yield return new WaitForEndOfFrame();			
			this.transform.position = unshookPosition;			
		}
	}
}
