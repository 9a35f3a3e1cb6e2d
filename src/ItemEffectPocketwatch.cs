/*
 * Animates a clock face for the pocketwatch over its totalDuration, which Awake reads once along
 * with the starting opacities, hand angles and glow scale before deactivating the object. Run
 * reactivates it and resets both hands; each frame it scales the clock and hand opacities by
 * opacityCurve and the glow's by glowOpacityCurve at normalized time, turns the hands and resizes
 * the glow, then stops the particles and deactivates.
 */
using UnityEngine;
using System.Collections;

public class ItemEffectPocketwatch : MonoBehaviour {

	public ItemPocketwatch pocketwatch;
	
	public exSprite clock;
	public exSprite hourHand;
	public exSprite minuteHand;
	public exSprite glow;
	
	public ParticleSystem particles;
	
	private float initialClockOpacity;
	private float initialMinuteHandOpacity;
	private float initialHourHandOpacity;
	private float initialGlowOpacity;
	
	private float initialHourHandRotation;
	private float initialMinuteHandRotation;
	
	private Vector3 initialGlowScale;
	
	public float hourHandRotationPerSecond = 1f;
	public float minuteHandRotationPerSecond = 1f;
	public float glowScale = 1f;
	
	public AnimationCurve opacityCurve;
	public AnimationCurve handRotationCurve;
	
	public AnimationCurve glowScaleCurve;
	public AnimationCurve glowOpacityCurve;
	
	private float duration;
	
	// Use this for initialization
	void Awake () {
		duration = pocketwatch.totalDuration;
		
		initialClockOpacity = clock.opacity;
		initialHourHandOpacity = hourHand.opacity;
		initialMinuteHandOpacity = minuteHand.opacity;
		initialGlowOpacity = glow.opacity;
		
		initialHourHandRotation = Utilities.GetZRotation(hourHand.transform);
		initialMinuteHandRotation = Utilities.GetZRotation(minuteHand.transform);
		
		initialGlowScale = glow.transform.localScale;
		
		gameObject.SetActive(false);
	}
	
	public void Run() {
		gameObject.SetActive(true);
		StartCoroutine(Run_Coroutine());
	}
	
	private IEnumerator Run_Coroutine() {
		particles.Play();
		
		Utilities.SetZRotation(hourHand.transform, initialHourHandRotation);
		Utilities.SetZRotation(minuteHand.transform, initialMinuteHandRotation);
		
		float t = 0;
		while(t < duration) {
			t = Mathf.Clamp(t, 0, duration);
			float pct = t / duration;

			float opacity = opacityCurve.Evaluate(pct);
			clock.opacity = initialClockOpacity * opacity;
			minuteHand.opacity = initialMinuteHandOpacity * opacity;
			hourHand.opacity = initialHourHandOpacity * opacity;
			
			glow.opacity = initialGlowOpacity * glowOpacityCurve.Evaluate(pct);
			
			// Hands turn in the negative z direction at their rate times the rotation curve per
			// second; rate 90 and curve 0.5 turn 0.9 degrees in a 0.02 second frame.
			Utilities.SetZRotation(hourHand.transform, Utilities.GetZRotation(hourHand.transform) - hourHandRotationPerSecond * handRotationCurve.Evaluate(pct) * Time.deltaTime);
			Utilities.SetZRotation(minuteHand.transform, Utilities.GetZRotation(minuteHand.transform) - minuteHandRotationPerSecond * handRotationCurve.Evaluate(pct) * Time.deltaTime);
			
			// Glow size is the captured scale times glowScale times the curve, so a curve of 0.5
			// with glowScale 2 keeps it at its original size.
			glow.transform.localScale = initialGlowScale * glowScale * glowScaleCurve.Evaluate(pct);
			
			yield return null;
			t += Time.deltaTime;
		}
		
		particles.Stop();
		gameObject.SetActive(false);
	}
}
