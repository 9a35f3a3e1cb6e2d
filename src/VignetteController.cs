using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the vignette overlay in and out: every widget under this object (PanelVignette) is
/// faded between fully hidden and the alpha it was given in the scene. Fades run on real time, so
/// they also play while the game is paused.
/// </summary>
[AddComponentMenu("GameUI/VignetteController")]
public class VignetteController : MonoBehaviour
{
	#region Member Variables

	private UIWidget[] widgets;
	private float[] fullAlphas;

	// 0 is hidden, 1 is full. It starts as the scene has it: shown unless every widget is at 0.
	private float level = 1.0f;

	#endregion //Member Variables

	#region Unity Functions

	void Awake()
	{
		GatherWidgets();
	}

	#endregion //Unity Functions

	#region Public Functions

	public void FadeIn(float seconds)
	{
		Fade(1.0f, seconds);
	}

	public void FadeOut(float seconds)
	{
		Fade(0.0f, seconds);
	}

	#endregion //Public Functions

	#region Private Functions

	private void GatherWidgets()
	{
		if (widgets != null)
		{
			return;
		}

		// Inactive children are included, so a widget shown later still fades with the rest. Full
		// is the alpha each widget has in the scene, or 1 for a widget that starts hidden.
		widgets = GetComponentsInChildren<UIWidget>(true);
		fullAlphas = new float[widgets.Length];
		bool anyShown = false;
		for (int i = 0; i < widgets.Length; i++)
		{
			float alpha = widgets[i].alpha;
			anyShown |= alpha > 0.0f;
			fullAlphas[i] = (alpha > 0.0f) ? alpha : 1.0f;
		}
		level = (anyShown || widgets.Length == 0) ? 1.0f : 0.0f;
	}

	private void Fade(float targetLevel, float seconds)
	{
		GatherWidgets();

		// A new fade replaces a running one and starts from the current level.
		StopAllCoroutines();

		// An inactive object cannot run a coroutine, and a zero time has nothing to animate.
		if (seconds <= 0.0f || !gameObject.activeInHierarchy)
		{
			SetLevel(targetLevel);
			return;
		}

		StartCoroutine(Fade_Coroutine(targetLevel, seconds));
	}

	private IEnumerator Fade_Coroutine(float targetLevel, float seconds)
	{
		float startLevel = level;
		float rt = Time.realtimeSinceStartup;
		float t = 0.0f;

		while (t < seconds)
		{
			SetLevel(Mathf.Lerp(startLevel, targetLevel, t / seconds));

			yield return null;

			t += Time.realtimeSinceStartup - rt;
			rt = Time.realtimeSinceStartup;
		}

		SetLevel(targetLevel);
	}

	private void SetLevel(float newLevel)
	{
		level = Mathf.Clamp01(newLevel);
		for (int i = 0; i < widgets.Length; i++)
		{
			if (widgets[i] != null)
			{
				widgets[i].alpha = fullAlphas[i] * level;
			}
		}
	}

	#endregion //Private Functions
}
