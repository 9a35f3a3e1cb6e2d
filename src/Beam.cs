/*
 * Drives a three-sprite beam. SetEnabled(true, color) shows and tints the sprites, plays the fire
 * sound at a random pitch and starts DealDamageAndMaintainBeam. That coroutine calls the spawner's
 * DamageAll, plays the beam animations, fades the glowball and then calls SetEnabled(false).
 * OnBeamStateChange fires only when the state actually flips. Awake caches the sprites, so it must
 * run before any SetEnabled or color call.
 */
using UnityEngine;

public class Beam : MonoBehaviour 
{
	public Player ownerPlayer;
	public AudioSource fireSource;	
	
	public float normalSpriteOpacity = 0.7f;
	public float normalSpriteOpacityDarkColors = 1f;
	public float maxGlowballOpacity = 0.75f;
	public float maintainBeamTime = 1.33f;
	
	private exSprite additiveSprite;
	private exSprite glowballSprite;
	private exSprite normalSprite;
	
	public delegate void BeamStateChange(bool newState);
	
	/// <summary>
	///  Called when the beam is enabled or disabled
	/// </summary>
	public event BeamStateChange OnBeamStateChange;
	
	/// <summary>
	/// Starts true so the SetEnabled(false) in Awake sees a change and actually hides the sprites.
	/// </summary>
	private bool currentState = true;
	public bool isEnabled 
	{
		get 
		{
			return currentState;
		}
	}
	
	private bool _alwaysKillMode = false;
	public bool alwaysKillMode
	{
		get 
		{
			return _alwaysKillMode;
		}
	}
	
	public Color color
	{
		get 
		{ 
			// base color doesn't matter here
			if (normalSprite == null) return Color.white;
			else return normalSprite.color; 
		}
		set 
		{ 
			Color full = value;

                        if (normalSprite != null)
			{
				var sprCol = value;
				// The lookup maps a render color back to its input color. Black or gray input gets
				// the dark-color opacity; anything else gets normalSpriteOpacity.
				var pair = GameRoot.ColorMapping.FindColorPairByRenderColor(value);
				if (pair != null) sprCol = pair.input;
				
				full.a = sprCol == Color.black || sprCol == Color.gray ? normalSpriteOpacityDarkColors : normalSpriteOpacity;
				
				normalSprite.color = full;
			}

			if (additiveSprite != null)
			{
				var sprCol = value;
				var pair = GameRoot.ColorMapping.FindColorPairByRenderColor(value);
				if (pair != null) sprCol = pair.input;
				
				// Reset from value so the normal sprite's alpha does not carry over. Black input
				// hides the additive layer and gray dims it to 0.6.
				full = value;

				// modify opacity for dark colors to hide them
				if (sprCol == Color.black) 
					full.a = 0;
				else if (sprCol == Color.gray)
					full.a = 0.6f;

				additiveSprite.color = full;
			}

			if (glowballSprite != null)
				glowballSprite.color = value;
		}
	}
	
	void Awake()
	{
		normalSprite = GetComponent<exSprite>();
		glowballSprite = transform.Find("Glowball").GetComponent<exSprite>();
		additiveSprite = transform.Find("Beam (Additive)").GetComponent<exSprite>();
		SetEnabled(false, Color.white);
	}
	
	void Update () 
	{

	}           
	
	public void SetEnabled(bool newState, Color newColor)
	{
		if(newState != currentState)
		{
			// Sprites change only on a real state flip, so a repeated call with the same state
			// also ignores newColor.
			glowballSprite.enabled = additiveSprite.enabled = normalSprite.enabled = newState;
			currentState = newState;
                        if(OnBeamStateChange != null)
				OnBeamStateChange(newState);
			if(newState)
			{
				this.color = newColor;

				fireSource.pitch = Random.Range(0.8f, 1.2f);
				fireSource.Play();
				StartCoroutine(DealDamageAndMaintainBeam());
			}
		}
	}
	
	System.Collections.IEnumerator DealDamageAndMaintainBeam()
	{
		GameRoot.EnemySpawnerMain.DamageAll(this);

		// begin beam animation
		normalSprite.spanim.Play("beam");
                additiveSprite.spanim.Play("beam");
		StartCoroutine(FadeOutGlowball());

		float t = 0f;
		// Runs until elapsed time exceeds maintainBeamTime, so with 1.33 the beam stays on about
		// 1.33 s plus one frame.
		while(t <= maintainBeamTime) 
		{
			t += Time.deltaTime;
			yield return null;
		}

		SetEnabled(false, Color.white);
	}
	
	System.Collections.IEnumerator FadeOutGlowball()
	{
                var state = normalSprite.spanim.GetAnimation("beam");
		float t = 0f;
		// The glowball fades over half the beam clip: a 1 s clip gives 0.5 s, and at t = 0.25
		// SmoothStep gives alpha 0.375. SmoothStep clamps, so the last frame ends on 0.
		float effectiveLength = state.length * 0.5f;
		while(t <= effectiveLength) 
		{
			t += Time.deltaTime;
			
			Color newColor = this.color;
			newColor.a = Mathf.SmoothStep(maxGlowballOpacity, 0f, t / effectiveLength);
			
			glowballSprite.color = newColor;
			yield return null;
		}
	}		
}
