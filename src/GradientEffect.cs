/*
 * Sweeps a band upward across a sprite in screen space whenever the owning Entity's true color
 * changes to anything but black, passing the band's bounds to the material's shader. Awake
 * subscribes to the color event and takes the material and camera from whichever of the two sprite
 * components is present. The handler stores the previous sprite color in the material and starts
 * the sweep. LateUpdate then advances the band each frame until it has covered maxHeight, then
 * resets.
 */
using System;
using UnityEngine;

public class GradientEffect : MonoBehaviour
{
	[Serializable]
	public class GradientEffectOptions
	{
		public float rangeInPixels = 30f;

		public float sinMagnitude = 1f;

		public float sinPhase = 0.25f;

		public float maxHeight = 180f;

		public float speed = 1000f;
	}

	public GradientEffectOptions gradientOptions;

	private Material material;

	private float distanceCovered;

	private exSprite spriteEx;
	private UIWidget spriteNGUI;
	private Camera targetCamera;

	private bool _running;
	public bool running
	{
		get
		{
			return _running;	
		}
		protected set
		{
			_running = value;
		}
	}

	private float _percentComplete;
	public float percentComplete
	{
		get
		{
			return _percentComplete;
		}
		protected set
		{
			_percentComplete = value;
		}
	}

	public void Awake()
	{
		running = false;
		Entity owner = GetComponent<Entity>();
		if (owner != null)
		{
			owner.OnColorChanged += HandleEntityOnColorChanged;
		}
		spriteEx = GetComponent<exSprite>();//may be null
		spriteNGUI = GetComponent<UIWidget>();//may be null
		if(spriteEx != null)
		{
			material = renderer.material;
			targetCamera = Camera.main;
		}
		else if(spriteNGUI != null)
		{
			material = spriteNGUI.material;
			targetCamera = NGUITools.FindCameraForLayer(spriteNGUI.gameObject.layer);
		}
	}

	private void HandleEntityOnColorChanged(Color previousSpriteColor, Color newSpriteColor, Color previousTrueColor, Color newTrueColor)
	{
		if (newTrueColor != Color.black)
		{
			running = true;
			material.SetColor("_PreviousColor", previousSpriteColor);
		}
	}

	public void LateUpdate()
	{
		if (running)
		{
			distanceCovered += gradientOptions.speed * Time.deltaTime;
			// Defaults speed 1000 and maxHeight 180 make a whole sweep last 0.18 seconds.
			percentComplete = distanceCovered / gradientOptions.maxHeight;//assume no delay before begin as per initial implementation
			if (percentComplete >= 1)
			{
				running = false;
				percentComplete = 0;
				distanceCovered = 0;
			}


			float transformY = targetCamera.WorldToScreenPoint(transform.position).y;
			// With transformY 100, range 30 and percentComplete 0.5: center = 100 - 15 + 90 = 175,
			// top = min(295, 190) = 190, bottom = max(85, 160) = 160.
			float bandCenterY = transformY - gradientOptions.rangeInPixels * 0.5f + percentComplete * gradientOptions.maxHeight;
			float botYTop = Mathf.Min(
				transformY + gradientOptions.maxHeight + gradientOptions.rangeInPixels * 0.5f, 
				bandCenterY + gradientOptions.rangeInPixels * 0.5f);
			float botYBot = Mathf.Max(
				transformY - gradientOptions.rangeInPixels * 0.5f, 
				bandCenterY - gradientOptions.rangeInPixels * 0.5f);
			// On the frame the sweep ends, running is already false, so both bounds are written as
			// 0. Later frames skip this block entirely.
			material.SetFloat("_Top", running ? botYTop : 0);
			material.SetFloat("_Bot", running ? botYBot : 0);
			material.SetFloat("_SinMagnitude", gradientOptions.sinMagnitude);
			material.SetFloat("_SinPhase", gradientOptions.sinPhase);
		}
	}
}
