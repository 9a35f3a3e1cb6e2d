/*
 * Switches the scene background between configured packages, each of which names a Resources
 * texture, an optional props prefab and round triggers. SwitchToImmediate loads the texture onto
 * the background sprite's material, unloads the previous texture, replaces the props and caches
 * their LandingPoint children. SwitchToWithFade and OnRoundCompleted set currentBackground and
 * start a coroutine that fades out through the scene's FadeController, pauses game time, swaps,
 * fades back in and then waits. The start level and each successful switch are recorded with
 * Achievements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
	public enum eBackground
	{
		Forest,
		War,
		Peace,
		Field
	}

	[Serializable]
	public class BackgroundPackage
	{
		public eBackground backgroundType;
		public string texName;
		public GameObject prefabProps;
		public BackgroundTrigger[] triggers;
	}

	[Serializable]
	public class BackgroundTrigger
	{
		public eGameStateType gameState = eGameStateType.Challenge;
		/// <summary>
		/// A roundTriggered of -1 disables the trigger.
		/// </summary>
		public int roundTriggered = -1;
	}

	private Texture2D backgroundTexture;
	private eBackground currentBackground;

	public List<BackgroundPackage> backgroundPackages;
	public exSprite backgroundSprite;
	public eBackground normalStartLevel;
	public eBackground insaneStartLevel;

	private LandingPoint[] _landingPoints = new LandingPoint[0];

	public bool isSwitching
	{
		get;
		private set;
	}
	public GameObject instantiatedProps
	{
		get;
		private set;
	}
	public LandingPoint[] LandingPoints
	{
		get { return _landingPoints; }
	}

	void Awake()
	{
		// The normal start level is recorded as visited on Awake, whichever background is shown
		// first.
		Achievements.SetBackgroundVisited(normalStartLevel);
	}

	public bool SwitchToImmediate(eBackground inBackground)
	{
		BackgroundPackage foundPackage = null;

		// The loop has no break, so when several packages share a type, the last one wins.
		foreach (BackgroundPackage package in backgroundPackages)
		{
			if (package.backgroundType == inBackground)
			{
				foundPackage = package;
			}
		}

		if (foundPackage != null)
		{
			Texture2D tex = Resources.Load(foundPackage.texName) as Texture2D;

			if (tex != null)
			{
				MeshRenderer mr = backgroundSprite.GetComponent<MeshRenderer>();

				if (mr != null && mr.material != null)
				{
					if (backgroundTexture != null)
					{
						Resources.UnloadAsset(backgroundTexture);
					}

					backgroundTexture = tex;
					mr.material.mainTexture = tex;

					// Props and landing points are replaced only in play mode; otherwise only the
					// texture changes.
					if (Application.isPlaying)
					{
						if (instantiatedProps != null)
						{
							GameObject.Destroy(instantiatedProps);
						}

						if (foundPackage.prefabProps != null)
						{
							instantiatedProps = Utilities.InstantiateGameObject(foundPackage.prefabProps, null);
							_landingPoints = instantiatedProps.GetComponentsInChildren<LandingPoint>();
						}
						else
						{
							_landingPoints = new LandingPoint[0];
						}
					}

					currentBackground = inBackground;
				}
				else
				{
					// Without a usable renderer and material the loaded texture is released, yet
					// the visit is still recorded and true is returned.
					Resources.UnloadAsset(tex);
				}

				Achievements.SetBackgroundVisited(inBackground);

				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	public void SwitchToWithFade(eBackground inBackground, float finishedDelay = 0f)
	{
		// currentBackground is set before the coroutine starts. Further calls for the same target
		// during the fade therefore return early, and the coroutine loads whatever
		// currentBackground holds at the moment it swaps.
		if (currentBackground == inBackground) return;

		currentBackground = inBackground;

		StartCoroutine(SwitchToNewBackground_Coroutine(finishedDelay));
	}

	public void OnRoundCompleted(int completedRoundNumber)
	{
		if (completedRoundNumber <= 0) return;

		foreach (BackgroundPackage package in backgroundPackages)
		{
			if (package.triggers == null || package.triggers.Length <= 0) continue;

			foreach (BackgroundTrigger trigger in package.triggers)
			{
				if (trigger.roundTriggered != -1 && GameRoot.IsRealGameActive() && GameStateManager.IsActive(trigger.gameState) && trigger.roundTriggered == completedRoundNumber)
				{
					currentBackground = package.backgroundType;

					StartCoroutine(SwitchToNewBackground_Coroutine(1f));

					// This break leaves only this package's trigger list; later packages are still
					// checked.
					break;
				}
			}
		}
	}

	private IEnumerator SwitchToNewBackground_Coroutine(float finishedDelay)
	{
		// isSwitching stays true through both fades and the finishedDelay wait.
		isSwitching = true;

		FadeController fade = FindObjectOfType(typeof(FadeController)) as FadeController;
		ItemEffectShield shield = FindObjectOfType(typeof(ItemEffectShield)) as ItemEffectShield;

		if (shield != null && shield.IsRunning())
		{
			shield.ClearSparkles();
		}

		if (GameRoot.IsRealGameActive())
		{
			// Game time is paused only during a real game, and it is resumed under the same check
			// after the fade back.
			TimeManager.Paused = true;
		}

		fade.Fade(1f, 0.25f, true);

		while (fade.isFading)
		{
			yield return null;
		}

		yield return null;

		yield return new WaitForEndOfFrame();

		yield return null;

		SwitchToImmediate(currentBackground);

		fade.Fade(0f, 0.25f, true);

		while (fade.isFading)
		{
			yield return null;
		}

		if (GameRoot.IsRealGameActive())
		{
			TimeManager.Paused = false;
		}

		yield return new WaitForSeconds(finishedDelay);

		isSwitching = false;
	}
}
