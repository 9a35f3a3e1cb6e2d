using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Adds behavior to the Wolf's sprite Animation.
/// </summary>
public class WolfSpriteAnimationEvent : MonoBehaviour
{
	private bool hasHeldBite = false;
	private exSpriteAnimation spanim;
	private Enemy enemy;

	private void Awake()
	{
		hasHeldBite = false;
		this.spanim = base.GetComponent<exSpriteAnimation>();
		this.enemy = Utilities.FindComponentInAncestors<Enemy>(this.transform);
	}

	/// <summary>
	/// Notified when the wolf reaches the apex of its bit animation. Pauses the
	/// animation for a tiny bit for easy mode.
	/// </summary>
	public void NotifyBiteApex()
	{
		if (GameStateManager.IsActive(eGameStateType.Easy))
		{
			this.StartCoroutine(this.HoldBiteForEasyMode());
		}
	}

	/// <summary>
	/// Notified when the Bite Achievement State starts.
	/// </summary>
	public void NotifyBiteAchievementStart()
	{
		// monitor for death - when we die during this time,
		// we don't get the CloseCall achievement
		this.StopCoroutine("MonitorForDeath");
		// Stop by name before starting so only one monitor runs; StopCoroutine with a string only
		// stops coroutines started with that same string.
		this.StartCoroutine("MonitorForDeath");
	}

	/// <summary>
	/// Monitors for death during the animation stage.
	/// </summary>
	private IEnumerator MonitorForDeath()
	{
		while (true)
		{
			if (enemy.isDead && enemy.GetDeathType() != Enemy.eDeathType.Shield && GameRoot.PlayerMain.health.number > 0)
			{
				// give "Close Call" achievement
				Achievements.MarkComplete("CloseCall");
				yield break;
			}

			// The stage ends with the bite clip, when its damage is dealt.
			if (!enemy.IsBiting) yield break;

			yield return null;
		}
	}

	private IEnumerator HoldBiteForEasyMode()
	{
		if (!this.hasHeldBite && this.spanim != null)
		{
			float savedTimeScale = this.spanim.timeScale;

			// suspend the time scale
			this.spanim.timeScale = 0f;

			float t = 0f;
			// Hold for up to 1.5 seconds of scaled game time, ending early if the wolf dies.
			while (t < 1.5f && !this.enemy.isDead)
			{
				t += Time.deltaTime;
				yield return null;
			}

			this.spanim.timeScale = savedTimeScale;
			// Set only after a finished hold, so later apexes play at normal speed.
			this.hasHeldBite = true;
		}
	}
}
