using System.Linq;
using UnityEngine;

using System.Collections;

/// <summary>
/// A companion driven by behaviors, each shown as intro, core and outro clips; a new behavior waits
/// in nextBehavior until the current core clip finishes.
/// </summary>
public abstract class Creature : MonoBehaviour
{
	#region Nested Classes

	[System.Serializable]
	public class BehaviorAnimationSet
	{
		public eBehavior behavior;
		public exSpriteAnimClip intro;
		public exSpriteAnimClip core;
		public exSpriteAnimClip outro;
		/// <summary>
		/// Relative chance of being picked when several sets share one behavior.
		/// </summary>
		public int weight = 1;
	}

	public enum eBehavior
	{
		None = 0,
		Entrance,
		Idle,
		CheerForRound,
		Excited,
		Scared,
		Flying,
		ItemDropped,
		ItemUsed
	};

	#endregion

	#region Properties

	protected exSprite sprite;
	protected exSpriteAnimation spriteAnimation;
	protected CreatureManager creatureManager;
	protected float scaredTimeRemaining = 0f;
	/// <summary>
	/// These behaviors cannot be cut short until they finish or are explicitly unlocked.
	/// </summary>
	private static eBehavior[] lockingBehaviors = new eBehavior[] { eBehavior.Entrance, eBehavior.Flying };
	public bool cheerOnArrival = false;

	public BehaviorAnimationSet[] behaviorAnimationSets;
	public AudioClip[] audioClips;
	protected BehaviorAnimationSet currentBehaviorSet;
	protected eBehavior nextBehavior;
	private bool behaviorLocked = false;

	public float scaredPctFromWoolson = 0.5f;
	public float scaredTimeMin = 1f, scaredTimeMax = 4f;
	public float excitedTimeMin = 2f, excitedTimeMax = 5f;

	protected eBehavior CurrentBehavior { get { return currentBehaviorSet == null ? eBehavior.None : currentBehaviorSet.behavior; } }

	#endregion

	#region Connection

	public void AssignManager(CreatureManager cm)
	{
		creatureManager = cm;
	}

	#endregion

	/// <summary>
	/// Allows changes to the current behavior only if the behavior is what is passed in.
	/// </summary>
	/// <param name="behavior"></param>
	protected void UnlockActiveBehavior(eBehavior behavior)
	{
		if (behaviorLocked && currentBehaviorSet != null && currentBehaviorSet.behavior == behavior)
		{
			behaviorLocked = false;
		}
	}

	#region Creature Steps

	public virtual void Init()
	{
		sprite = GetComponent<exSprite>();
		spriteAnimation = GetComponent<exSpriteAnimation>();

		// disable until we get our first behavior
		sprite.enabled = false;

		if (spriteAnimation == null)
		{
			spriteAnimation = gameObject.AddComponent(typeof(exSpriteAnimation)) as exSpriteAnimation;
		}

		// Every clip is registered up front so later Play calls can find it by name.
		foreach (var set in behaviorAnimationSets)
		{
			if (set.intro != null)
			{
				spriteAnimation.AddAnimation(set.intro);
			}

			if (set.core != null)
			{
				spriteAnimation.AddAnimation(set.core);
			}

			if (set.outro != null)
			{
				spriteAnimation.AddAnimation(set.outro);
			}
		}

		StartCoroutine(BehaviorToAnimCoroutine());

		// The proximity check only runs for creatures that have a Scared set.
		if (ChooseSetForBehavior(eBehavior.Scared) != null)
		{
			StartCoroutine(ScareTriggeringCoroutine());
		}
	}

	protected void SetActiveBehavior(BehaviorAnimationSet newBehaviorAnimSet)
	{
		// always unlock when the active behavior changes
		behaviorLocked = false;

		if (newBehaviorAnimSet != null)
		{
			currentBehaviorSet = newBehaviorAnimSet;

			behaviorLocked = Utilities.ContainsElement(lockingBehaviors, currentBehaviorSet.behavior);
		}
	}

	protected virtual bool SetNextBehavior(eBehavior behavior)
	{
		BehaviorAnimationSet newBehaviorSet = ChooseSetForBehavior(behavior);

		if (newBehaviorSet != null)
		{
			// if we don't have a currentBehaviorSet, we have nobody running anything
			if (currentBehaviorSet == null)
			{
				SetActiveBehavior(newBehaviorSet);
			}
			else
			{
				nextBehavior = behavior;
			}

			return true;
		}

		return false;
	}

	#endregion

	#region Coroutines

	protected virtual IEnumerator BehaviorToAnimCoroutine()
	{
		sprite.enabled = false;

		// first, we wait until we have a behavior to run
		while (currentBehaviorSet == null && nextBehavior == eBehavior.None)
		{
			yield return null;
		}

		sprite.enabled = true;

		// then, we start our never-ending loop
		while (true)
		{
			if (currentBehaviorSet != null)
			{
				// run intro clip
				if (currentBehaviorSet.intro != null)
				{
					yield return StartCoroutine(PlayAnimAndWait(currentBehaviorSet.intro));
				}

				// from this point forward, we know there will always be a core animation to play. If one isn't defined, skip this behavior

				// run core clip
				exSpriteAnimClip coreClip = currentBehaviorSet.core;

				if (coreClip != null)
				{
					spriteAnimation.Play(coreClip.name);
				}

				// With no core clip there is no core state, and the core part is skipped.
				exSpriteAnimState coreState = coreClip != null ? spriteAnimation.GetCurrentAnimation() : null;
				WrapMode origWrapMode = coreState != null ? coreState.wrapMode : WrapMode.Default;

				while (coreState != null)
				{
					// if the animation is not supposed to loop, we check if it has completed the current time
					if (nextBehavior != eBehavior.None && !behaviorLocked)
					{
						// if it is not on loop, break out, that's how we'll allow the next animation to play (like the outro and then a different behavioral animation)
						if (origWrapMode != WrapMode.Loop)
						{
							break;
						}

						// if it is on loop, we want it to play the current clip through to the end and then loop, so we change the wrap mode temporarily
						if (coreState.wrapMode == WrapMode.Loop)
						{
							// A looping core is switched to play once, so it finishes its current
							// cycle before moving on instead of being cut mid-loop.
							coreState.ChangeWrapModeSafe(WrapMode.Once);
						}
					}

					// as long as the local let behavior is the same behavior we're running, and there is an animation playing
					exSpriteAnimState currentState = spriteAnimation.GetCurrentAnimation();

					if (currentState == null || currentState.name != coreState.name)
					{
						// this means the wrap has completed and is now done
						break;
					}

					// update the animation to any time scale changes that may have occured since last frame
					spriteAnimation.timeScale = GameRoot.EnemySpawnerMain.timeScale;

					yield return null;
				}

				// The wrap mode is restored so the clip loops again the next time it is chosen.
				if (coreState != null) coreState.wrapMode = origWrapMode;

				// run outro clip
				if (currentBehaviorSet.outro != null)
				{
					yield return StartCoroutine(PlayAnimAndWait(currentBehaviorSet.outro));
				}
			}

			// reset the behaviors so we can watch for them to change again
			BehaviorAnimationSet nextBehaviorAnimSet = null;

			// With nothing queued, the creature falls back to Idle.
			if (nextBehavior == eBehavior.None)
			{
				nextBehavior = eBehavior.Idle;
			}

			nextBehaviorAnimSet = ChooseSetForBehavior(nextBehavior);
			nextBehavior = eBehavior.None;

			// A null set leaves the previous behavior active, so it plays again.
			SetActiveBehavior(nextBehaviorAnimSet);

			yield return null;
		}
	}

	protected BehaviorAnimationSet ChooseSetForBehavior(eBehavior behavior)
	{
		var possibleSets = behaviorAnimationSets.Where(bas => bas.behavior == behavior);

		// Null means no set for that behavior, and callers then treat the request as unsupported.
		if (possibleSets.Count() <= 0) return null;

		if (possibleSets.Count() == 1) return possibleSets.First();

		ShuffleBag<BehaviorAnimationSet> sets = new ShuffleBag<BehaviorAnimationSet>(possibleSets.Count());

		foreach (var set in possibleSets)
		{
			sets.Add(set, set.weight);
		}

		return sets.Next();
	}

	protected IEnumerator PlayAnimAndWait(exSpriteAnimClip clip)
	{
		if (clip == null)
		{
			yield break;
		}

		spriteAnimation.Play(clip.name);

		while (true)
		{
			// as long as the local let behavior is the same behavior we're running, and there is an animation playing
			exSpriteAnimState currentState = spriteAnimation.GetCurrentAnimation();

			if (currentState == null || currentState.name != clip.name)
			{
				// this means the wrap has completed and is now done
				break;
			}

			// update the animation to any time scale changes that may have occured since last frame
			spriteAnimation.timeScale = GameRoot.EnemySpawnerMain.timeScale;

			yield return null;
		}
	}

	#endregion

	#region Behaviors

	public virtual void Scare()
	{
		// Scaring an already scared creature just restarts its timer.
		if (CurrentBehavior == eBehavior.Scared || SetNextBehavior(eBehavior.Scared))
		{
			// StopCoroutine by name only stops coroutines started by name, which is why both
			// timers are started with a string.
			StopCoroutine("ScaredTimer");
			StartCoroutine("ScaredTimer");
		}
	}

	protected IEnumerator ScaredTimer()
	{
		yield return new WaitForSeconds(Random.Range(scaredTimeMin, scaredTimeMax));

		// The creature only calms down if nothing else was queued meanwhile and no enemy is still
		// close, in which case the scare repeats.
		if (nextBehavior == eBehavior.None && CurrentBehavior == eBehavior.Scared)
		{
			if (!CheckEnemyDistanceAndScare())
			{
				SetNextBehavior(eBehavior.Idle);
			}
		}
	}

	private IEnumerator ScareTriggeringCoroutine()
	{
		while (true)
		{

			if (GameRoot.IsRealGameFocused() && CurrentBehavior != eBehavior.Scared)
			{
				CheckEnemyDistanceAndScare();
			}

			yield return new WaitForSeconds(0.3f);
		}
	}

	private bool CheckEnemyDistanceAndScare()
	{
		// get the distance from the player in pct and scare is necessary
		Enemy closestEnemy = GameRoot.EnemySpawnerMain.GetClosestEnemy();

		// The distance is a fraction of the play area, so 0.5 means within half of it.
		if (closestEnemy != null && closestEnemy.GetDistanceToPlayerPctPlayArea() < scaredPctFromWoolson)
		{
			Scare();
			return true;
		}
		else
		{
			return false;
		}
	}

	public virtual void ItemDropped()
	{
		SetNextBehavior(eBehavior.ItemDropped);
	}

	public virtual void ItemUsed()
	{
		SetNextBehavior(eBehavior.ItemUsed);
	}

	public virtual void Excite()
	{
		if (SetNextBehavior(eBehavior.Excited))
		{
			StopCoroutine("ExcitedTimer");
			StartCoroutine("ExcitedTimer");
		}
	}

	protected IEnumerator ExcitedTimer()
	{
		yield return new WaitForSeconds(Random.Range(excitedTimeMin, excitedTimeMax));

		if (nextBehavior == eBehavior.None)
		{
			SetNextBehavior(eBehavior.Idle);
		}
	}

	public virtual void Cheer()
	{
		SetNextBehavior(eBehavior.CheerForRound);
	}

	public virtual void EndCheering()
	{
		if (CurrentBehavior == eBehavior.CheerForRound)
		{
			SetNextBehavior(eBehavior.Idle);
		}
	}

	public bool PlaySound(string soundClipName)
	{
		if (audioClips == null || audioClips.Length <= 0) return false;

		// Matching is by clip name; the first match is played.
		var foundClips = audioClips.Where(c => c != null && c.name == soundClipName);

		if (foundClips.Count() > 0)
		{
			AudioClip clip = foundClips.First();
			Utilities.PlaySoundOn(clip, gameObject, GameRoot.DefaultFXVolume);

			return true;
		}

		return false;
	}

	#endregion
}
