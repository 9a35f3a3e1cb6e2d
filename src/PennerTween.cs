/*
 * Moves a transform between a start and an end position over a set time with a chosen easing
 * curve, driven by a coroutine. The first Activate turns relative offsets and current-position
 * flags in PennerTweenOptions into absolute positions, and ActivateReverse swaps the two ends.
 * When a run ends the transform is snapped to its end value and, unless refireOnEnable is set, the
 * component removes itself.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Easing class that makes a transform lerp between one value and another with a nice easing applied on top of it
/// <para>Supported Easings: EaseOutBounce, EaseInOutBackElastic</para>
/// </summary>
[System.Serializable]
public class PennerTweenOptions
{
	public EaseType type;
	public float duration;
	public Vector3 startValue;
	public Vector3 endValue;
	public bool useCurrentPositionAsStartValue;
	public bool useCurrentPositionAsEndValue;
	public bool isStartValueRelative;
	public bool isEndValueRelative;
	public bool useWorldSpace = false;
	public bool refireOnEnable = false;
	public bool useRealTime = false;
}

public class PennerTween : MonoBehaviour
{
	public PennerTweenOptions options;
	
	private bool hasStarted = false;
	private bool hasGatheredValues = false;
	public bool isActive
	{
		get { return _isActive; }
		private set { _isActive = value; }
	}
	private bool _isActive = false;
	[System.ComponentModel.DefaultValue(true)]
	public bool isAtStartLocation { get; private set; }
	
	public bool isReversed { get; private set; }
	
	public static float timeScale = 1.0f;
	
	public static PennerTween Begin(GameObject go, PennerTweenOptions inOptions)
	{
		// AddComponent runs OnEnable before options is assigned, so Start returns early there; the
		// tween begins when Unity runs Start before the next frame.
		PennerTween newTween = go.AddComponent<PennerTween>();
		newTween.options = inOptions;
		return newTween;
	}
	
	void OnEnable()
	{
		// Unity calls OnEnable before Start, so Start runs here once; its hasStarted guard makes
		// Unity's own later Start call do nothing.
		if (hasStarted == false)
		{
			Start();
		}
			
		if ((hasStarted == true) && (options != null) && (options.refireOnEnable == true))
		{
			ActivateForward();
		}
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
		
		isReversed = false;
		isActive = false;
	}
	
	void Start()
	{
		if (hasStarted == true || options == null)
		{
			return;
		}
		
		if ((options.refireOnEnable == false) || (hasStarted == false))
		{
			ActivateForward();
		}
		
		isReversed = false;
		
		hasStarted = true;
	}
	
	public void ActivateReverse()
	{
		isReversed = true;
		Activate();
	}
	
	public void ActivateForward()
	{
		isReversed = false;
		Activate();
	}
	
	public void Activate()
	{
		isActive = true;
		
		// Resolved values are written back into options, so this runs once per component and later
		// activations reuse them. Example with isStartValueRelative and current position (0, 5, 0)
		// as end: startValue (0, -2, 0) becomes (0, 3, 0). The start flag wins if both relative
		// flags are set.
		if (hasGatheredValues == false)
		{
			if (options.isStartValueRelative == true)
			{
				if (options.useCurrentPositionAsEndValue == true)
				{
					options.endValue = ((options.useWorldSpace == true) ? transform.position : transform.localPosition);
				}
				options.startValue = options.startValue + options.endValue;
			}
			else if (options.isEndValueRelative == true)
			{
				if (options.useCurrentPositionAsStartValue == true)
				{
					options.startValue = ((options.useWorldSpace == true) ? transform.position : transform.localPosition);
				}
				options.endValue = options.startValue + options.endValue;
			}
			else
			{
				if (options.useCurrentPositionAsStartValue == true)
				{
					options.startValue = ((options.useWorldSpace == true) ? transform.position : transform.localPosition);
				}
				
				if (options.useCurrentPositionAsEndValue == true)
				{
					options.endValue = ((options.useWorldSpace == true) ? transform.position : transform.localPosition);
				}
			}
			
			hasGatheredValues = true;
		}
		
		Vector3 effectiveStartValue = options.startValue;
		Vector3 effectiveEndValue = options.endValue;
		
		if (isReversed == true)
		{
			effectiveStartValue = options.endValue;
			effectiveEndValue = options.startValue;
		}
		
		// Stopping first makes a new activation restart from its start value instead of running
		// beside the old tween.
		StopAllCoroutines();
		StartCoroutine(Tween_Coroutine(effectiveStartValue, effectiveEndValue));
	}
	
	private IEnumerator Tween_Coroutine(Vector3 effectiveStartValue, Vector3 effectiveEndValue)
	{
		Vector3 newValue = Vector3.zero;
		float t = 0;
		// The static timeScale divides the duration: 1 second at timeScale 2 plays in 0.5 seconds.
		// A duration of zero or less skips the loop.
		while (t < (options.duration / timeScale))
		{
			switch (options.type)
			{
				case EaseType.EaseOutBounce:
					newValue = Utilities.EaseOutBounce(t, effectiveStartValue, effectiveEndValue, options.duration / timeScale);
					break;
				case EaseType.EaseInOutBackElastic:
					newValue = Utilities.EaseInOutBackElastic(t, effectiveStartValue, effectiveEndValue, options.duration / timeScale);
					break;
			}
			
			if (options.useWorldSpace == true)
			{
				transform.position = newValue;
			}
			else
			{
				transform.localPosition = newValue;
			}
			
			t += options.useRealTime == true ? GameRoot.RealDeltaTime * TimeManager.GlobalTimeScale : Time.deltaTime;
			// Clamping makes t reach the end time exactly, which ends the loop without sampling
			// that last point.
			t = Mathf.Clamp(t, 0, (options.duration / timeScale));
			
			yield return null;
		}
		
		// NOTE: Time might not equal exactly what the newValue is and so we need to set the position
		// of the transform exactly to the end value
		if (options.useWorldSpace == true)
		{
			transform.position = effectiveEndValue;
		}
		else
		{
			transform.localPosition = effectiveEndValue;
		}
		
		if (options.refireOnEnable == false)
		{
			// Destroy takes effect at the end of the frame, so the lines below still run.
			Destroy(this);
		}
		
        // A reversed run ends at the start value, which is what isAtStartLocation records.
        isAtStartLocation = isReversed;
		
		isReversed = false;
		isActive = false;
	}
}
