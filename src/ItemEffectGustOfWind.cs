/*
 * Plays a one-shot gust: Run activates the object and offsets the wave front's x by xCurve over
 * that curve's duration, read once in Awake, while fading it by opacityCurve, with birds, leaves,
 * sparkles and sounds running alongside. When the sweep ends it stops the particles, waits a
 * second and then until the gust sound ends before deactivating, reactivating at once when DEBUG
 * is set.
 */
using UnityEngine;
using System.Collections;

public class ItemEffectGustOfWind : MonoBehaviour {

	public ItemGustOfWind item;
	
	public exSprite waveFront;
	public exSprite[] birds;
	public ParticleSystem[] leaves;
	public ParticleSystem sparkles;
	public TrailRenderer[] trails;
	
	public AnimationCurve xCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1.5f, 2500f)); // Forwards
	public AnimationCurve opacityCurve;
	public bool DEBUG;
	
	public AudioSource birdSound;
	public AudioSource gustSound;
	
	private float duration;
	private bool running;
	
	private float waveFrontStartX;
	
	// Use this for initialization
	void Awake () {
		running = false;
		duration = Utilities.GetDuration(xCurve);
		waveFrontStartX = Utilities.GetX(waveFront.transform);
		if (!DEBUG) {
			gameObject.SetActive(false);
		}
	}
	
	public void Run() {
		gameObject.SetActive(true);
		StartCoroutine(Run_Coroutine());
	}

	private IEnumerator Run_Coroutine() {
		running = true;
		
		// Start particle loops and random animations
		foreach(var s in birds) {
			s.spanim.GetCurrentAnimation().time = Random.Range(0f, s.spanim.GetCurrentAnimation().length);
		}
		foreach (var ps in leaves) {
			ps.Play();
		}
		sparkles.Play();
		birdSound.Play();
		gustSound.Play();
		
		// Run curves
		float t = 0;
		while(t < duration) {
			t = Mathf.Clamp(t, 0, duration);
			
			float pct = t / duration;
			float opacity = opacityCurve.Evaluate(pct);
			
			waveFront.opacity = opacity;
			
			// Opacity uses normalized time but x uses raw seconds, so with the default curve the
			// front ends 2500 units past its start after 1.5 seconds.
			Utilities.SetX(waveFront.transform, waveFrontStartX + xCurve.Evaluate(t));

			yield return null;
			t += Time.deltaTime;
		}
		
		// Stop particles
		foreach(var ps in leaves) {
			ps.Stop();
		}
		sparkles.Stop();
		
		yield return new WaitForSeconds(1f); // Line up with the sound
		while(gustSound.isPlaying) {
			yield return null;
		}
		
		running = false;
		gameObject.SetActive(false);
		if (DEBUG) {
			gameObject.SetActive(true);
		}
	}
	
	public float GetWaveFrontXPos() {
		return Utilities.GetX(waveFront.transform);
	}
	
	public bool IsRunning() {
		return running;
	}
}
