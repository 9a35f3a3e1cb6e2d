using System.Collections;
using UnityEngine;

/// <summary>
/// Small helpers shared across the game: transform shortcuts, random values, easing, colour tests,
/// sounds, tween waits and network checks. The transform position and scale shortcuts and
/// GetDuration are extension methods, so both Utilities.SetX(t, x) and t.SetX(x) work.
/// </summary>
public static class Utilities
{
	#region Member Variables

	// Two colour channels closer than half an 8-bit step count as equal.
	private const float cColorChannelTolerance = 0.5f / 255.0f;

	// The names the ColorMap gives the single-channel colours, "Dark " in front for half values.
	private static readonly string[] cPrimaryColorNames = new string[] { "Red", "Green", "Blue" };
	private const string cDarkPrefix = "Dark ";

	private const string cCloneSuffix = "(Clone)";

	#endregion //Member Variables

	#region Transform Functions

	public static float GetX(this Transform t)
	{
		return t.position.x;
	}

	public static float GetY(this Transform t)
	{
		return t.position.y;
	}

	public static float GetZ(this Transform t)
	{
		return t.position.z;
	}

	public static void SetX(this Transform t, float x)
	{
		Vector3 position = t.position;
		position.x = x;
		t.position = position;
	}

	public static void SetY(this Transform t, float y)
	{
		Vector3 position = t.position;
		position.y = y;
		t.position = position;
	}

	public static void SetZ(this Transform t, float z)
	{
		Vector3 position = t.position;
		position.z = z;
		t.position = position;
	}

	public static float GetLocalY(Transform t)
	{
		return t.localPosition.y;
	}

	public static void SetLocalY(Transform t, float y)
	{
		Vector3 position = t.localPosition;
		position.y = y;
		t.localPosition = position;
	}

	public static void SetLocalScaleX(Transform t, float x)
	{
		Vector3 scale = t.localScale;
		scale.x = x;
		t.localScale = scale;
	}

	public static void SetLocalScaleY(Transform t, float y)
	{
		Vector3 scale = t.localScale;
		scale.y = y;
		t.localScale = scale;
	}

	public static void SetUniformLocalScale(this Transform t, float scale)
	{
		t.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>
	/// The rotation about the z axis in degrees, from 0 up to 360.
	/// </summary>
	public static float GetZRotation(Transform t)
	{
		return t.eulerAngles.z;
	}

	/// <summary>
	/// Sets the rotation about the z axis in degrees and keeps the x and y rotation.
	/// </summary>
	public static void SetZRotation(Transform t, float degrees)
	{
		Vector3 angles = t.eulerAngles;
		angles.z = degrees;
		t.eulerAngles = angles;
	}

	/// <summary>
	/// Finds a descendant by name, inactive ones included, searching each child's subtree before
	/// the next child. The parent itself is not matched. Returns null when there is none.
	/// </summary>
	public static Transform FindInChildren(Transform parent, string name)
	{
		if (parent == null)
		{
			return null;
		}

		foreach (Transform child in parent)
		{
			if (child.name == name)
			{
				return child;
			}

			Transform found = FindInChildren(child, name);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}

	/// <summary>
	/// Looks for the component on the object itself, then on each parent up to the root. Returns
	/// null when none has it.
	/// </summary>
	public static T FindComponentInAncestors<T>(Component start) where T : Component
	{
		Transform t = (start != null) ? start.transform : null;
		while (t != null)
		{
			T found = t.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
			t = t.parent;
		}

		return null;
	}

	/// <summary>
	/// "Wolf(Clone)" becomes "Wolf"; a clone of a clone loses both suffixes.
	/// </summary>
	public static string RemoveCloneSuffix(string name)
	{
		if (name == null)
		{
			return null;
		}

		while (name.EndsWith(cCloneSuffix))
		{
			name = name.Substring(0, name.Length - cCloneSuffix.Length);
		}

		return name;
	}

	/// <summary>
	/// Instantiates the prefab and, when a parent is given, puts the copy under it with the
	/// prefab's local position, rotation and scale (a scaled parent would otherwise change them).
	/// </summary>
	public static GameObject InstantiateGameObject(GameObject prefab, Transform parent)
	{
		GameObject instance = Object.Instantiate(prefab) as GameObject;

		if (instance != null && parent != null)
		{
			Transform t = instance.transform;
			t.parent = parent;
			t.localPosition = prefab.transform.localPosition;
			t.localRotation = prefab.transform.localRotation;
			t.localScale = prefab.transform.localScale;
		}

		return instance;
	}

	#endregion //Transform Functions

	#region Random And Math Functions

	/// <summary>
	/// A random value from -1 to 1.
	/// </summary>
	public static float randomValueIncludeNegation
	{
		get { return Random.Range(-1.0f, 1.0f); }
	}

	public static bool RandomBool()
	{
		return Random.value < 0.5f;
	}

	/// <summary>
	/// Multiplies two vectors component by component.
	/// </summary>
	public static Vector3 scaled(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}

	/// <summary>
	/// baseValue raised to a whole power; IntPow(10, 2) is 100 and any value to the power 0 is 1.
	/// </summary>
	public static int IntPow(int baseValue, uint exponent)
	{
		int result = 1;
		while (exponent > 0)
		{
			if ((exponent & 1) != 0)
			{
				result *= baseValue;
			}
			baseValue *= baseValue;
			exponent >>= 1;
		}

		return result;
	}

	/// <summary>
	/// The power of ten of the leading digit: 7 gives 0, 1250 gives 3. 0 gives 0, and a negative
	/// value gives the same as its size.
	/// </summary>
	public static int OrderOfMagnitude(int value)
	{
		long remaining = System.Math.Abs((long)value);
		int order = 0;
		while (remaining >= 10)
		{
			remaining /= 10;
			++order;
		}

		return order;
	}

	/// <summary>
	/// The time of the curve's last key, 0 for a curve without keys.
	/// </summary>
	public static float GetDuration(this AnimationCurve curve)
	{
		Keyframe[] keys = curve.keys;
		if (keys.Length == 0)
		{
			return 0.0f;
		}

		return keys[keys.Length - 1].time;
	}

	#endregion //Random And Math Functions

	#region Easing Functions

	/// <summary>
	/// Robert Penner's bounce out: reaches the end and bounces back off it three times, each
	/// bounce smaller. pct runs from 0 to 1.
	/// </summary>
	public static float EaseOutBounce(float start, float end, float pct)
	{
		return start + (end - start) * BounceOut(Mathf.Clamp01(pct));
	}

	public static Vector3 EaseOutBounce(float t, Vector3 start, Vector3 end, float duration)
	{
		return start + (end - start) * BounceOut(Progress(t, duration));
	}

	/// <summary>
	/// The first half is Penner's back in (a small pull back behind the start before moving off),
	/// the second half Penner's elastic out (passes the end and settles on it with a fading
	/// wobble). The two halves meet at the midpoint at half way.
	/// </summary>
	public static float EaseInOutBackElastic(float start, float end, float pct)
	{
		return start + (end - start) * BackElasticInOut(Mathf.Clamp01(pct));
	}

	public static Vector3 EaseInOutBackElastic(float t, Vector3 start, Vector3 end, float duration)
	{
		return start + (end - start) * BackElasticInOut(Progress(t, duration));
	}

	/// <summary>
	/// Quadratic ease out: starts fast and slows to a stop at the end.
	/// </summary>
	public static float EaseOut(float start, float end, float pct)
	{
		pct = Mathf.Clamp01(pct);
		return start + (end - start) * pct * (2.0f - pct);
	}

	// Elapsed time as a fraction of the duration; a duration of 0 or less is already complete.
	private static float Progress(float t, float duration)
	{
		if (duration <= 0.0f)
		{
			return 1.0f;
		}

		return Mathf.Clamp01(t / duration);
	}

	private static float BounceOut(float p)
	{
		if (p < 1.0f / 2.75f)
		{
			return 7.5625f * p * p;
		}
		else if (p < 2.0f / 2.75f)
		{
			p -= 1.5f / 2.75f;
			return 7.5625f * p * p + 0.75f;
		}
		else if (p < 2.5f / 2.75f)
		{
			p -= 2.25f / 2.75f;
			return 7.5625f * p * p + 0.9375f;
		}
		else
		{
			p -= 2.625f / 2.75f;
			return 7.5625f * p * p + 0.984375f;
		}
	}

	// Penner's back in with the usual overshoot of 1.70158 (a 10% pull back).
	private static float BackIn(float p)
	{
		const float s = 1.70158f;
		return p * p * ((s + 1.0f) * p - s);
	}

	// Penner's elastic out with a period of 0.3 and an amplitude of 1.
	private static float ElasticOut(float p)
	{
		if (p <= 0.0f)
		{
			return 0.0f;
		}
		if (p >= 1.0f)
		{
			return 1.0f;
		}

		const float period = 0.3f;
		const float s = period / 4.0f;
		return Mathf.Pow(2.0f, -10.0f * p) * Mathf.Sin((p - s) * (2.0f * Mathf.PI) / period) + 1.0f;
	}

	private static float BackElasticInOut(float p)
	{
		if (p < 0.5f)
		{
			return 0.5f * BackIn(p * 2.0f);
		}

		return 0.5f + 0.5f * ElasticOut(p * 2.0f - 1.0f);
	}

	#endregion //Easing Functions

	#region Color Functions

	/// <summary>
	/// Compares red, green and blue only; alpha is ignored.
	/// </summary>
	public static bool ColorEqualityRGB(Color a, Color b)
	{
		return Mathf.Abs(a.r - b.r) < cColorChannelTolerance
			&& Mathf.Abs(a.g - b.g) < cColorChannelTolerance
			&& Mathf.Abs(a.b - b.b) < cColorChannelTolerance;
	}

	/// <summary>
	/// How many of red, green and blue are above 0; 0 means black.
	/// </summary>
	public static int ColorNonBlackRGBCount(Color c)
	{
		int count = 0;
		for (int i = 0; i < 3; i++)
		{
			if (c[i] > 0.0f)
			{
				++count;
			}
		}

		return count;
	}

	public static float ColorMaxRGB(Color c)
	{
		return Mathf.Max(c.r, Mathf.Max(c.g, c.b));
	}

	/// <summary>
	/// How many channels of the current colour can still be mixed into the target's. The player
	/// can set a channel to half or full but only a reset brings it back to 0, so a channel is out
	/// of reach only when the target has none of it and the current colour has some. Less than 3
	/// means the target needs a reset first.
	/// </summary>
	public static int ColorPositiveMixRGBCount(Color current, Color target)
	{
		int count = 0;
		for (int i = 0; i < 3; i++)
		{
			if (target[i] > 0.0f || current[i] <= 0.0f)
			{
				++count;
			}
		}

		return count;
	}

	/// <summary>
	/// "RRGGBB" in upper case hex, as NGUI colour tags take it: red gives "FF0000".
	/// </summary>
	public static string ColorToRGBHex(Color c)
	{
		return ChannelToHex(c.r) + ChannelToHex(c.g) + ChannelToHex(c.b);
	}

	/// <summary>
	/// Describes a colour as the mix of its children, the single-channel colours it is made of,
	/// e.g. "[..]RED[-] + [..]DARK GREEN[-] = [..]ORANGE[-]" in NGUI colour tags. childDepth is the
	/// depth of that mixing tree: 0 without a colour, 1 for a colour that is not a mix (black or a
	/// single channel, the formula is its own name), 2 for a mix of two or three channels.
	/// </summary>
	public static void GetFormulaForColor(ColorMap.ColorPair colorPair, out string formula, out int childDepth)
	{
		formula = string.Empty;
		childDepth = 0;

		if (colorPair == null)
		{
			return;
		}

		string result = ColorNameTag(colorPair.RenderColor, colorPair.name);

		string children = string.Empty;
		int childCount = 0;
		for (int i = 0; i < 3; i++)
		{
			float value = colorPair.input[i];
			if (value <= 0.0f)
			{
				continue;
			}

			// As in the colour sum panel: a channel at half or below is the dark colour.
			string childName = ((value <= 0.5f) ? cDarkPrefix : string.Empty) + cPrimaryColorNames[i];
			ColorMap.ColorPair child = (ColorMap.Instance != null) ? ColorMap.Instance.FindColorPairByName(childName) : null;
			string childTag = (child != null) ? ColorNameTag(child.RenderColor, child.name) : "[" + ColorMap.componentHexes[i] + "]" + childName.ToUpper() + "[-]";

			children += ((childCount > 0) ? " + " : string.Empty) + childTag;
			++childCount;
		}

		if (childCount > 1)
		{
			formula = children + " = " + result;
			childDepth = 2;
		}
		else
		{
			formula = result;
			childDepth = 1;
		}
	}

	private static string ColorNameTag(Color color, string name)
	{
		return "[" + ColorToRGBHex(color) + "]" + name.ToUpper() + "[-]";
	}

	private static string ChannelToHex(float channel)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255.0f).ToString("X2");
	}

	#endregion //Color Functions

	#region Other Functions

	public static bool ContainsElement<T>(T[] array, T element)
	{
		if (array == null)
		{
			return false;
		}

		return System.Array.IndexOf(array, element) >= 0;
	}

	public static int CharacterUseCount(string text, char character)
	{
		if (text == null)
		{
			return 0;
		}

		int count = 0;
		foreach (char c in text)
		{
			if (c == character)
			{
				++count;
			}
		}

		return count;
	}

	/// <summary>
	/// Plays the clip from the object's AudioSource, adding one if it has none.
	/// </summary>
	public static void PlaySoundOn(AudioClip clip, GameObject target, float volume)
	{
		if (clip == null || target == null)
		{
			return;
		}

		AudioSource source = target.GetComponent<AudioSource>();
		if (source == null)
		{
			source = target.AddComponent<AudioSource>();
		}

		source.clip = clip;
		source.volume = volume;
		source.Play();
	}

	/// <summary>
	/// True while any active PennerTween on the object or under it is still moving.
	/// </summary>
	public static bool AreTweensActive(GameObject root)
	{
		if (root == null)
		{
			return false;
		}

		foreach (PennerTween tween in root.GetComponentsInChildren<PennerTween>())
		{
			if (tween.isActive)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Waits at least one frame, then until no tween under the object is moving. Only frames are
	/// counted, so it also ends while the game is paused.
	/// </summary>
	public static IEnumerator WaitForTweensToComplete(GameObject root)
	{
		do
		{
			yield return null;
		}
		while (AreTweensActive(root));
	}

	public static bool IsInternetConnected()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// Yielded from a coroutine: waits until the request is done and logs its error, if any, under
	/// the label. The caller reads the result from the WWW.
	/// </summary>
	public static IEnumerator WaitForWWW(WWW www, string label)
	{
		while (!www.isDone)
		{
			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError(string.IsNullOrEmpty(label) ? www.error : label + ": " + www.error);
		}
	}

	#endregion //Other Functions
}
