/*
 * Makes a creature hop between landing points, claiming one free point per flight. StartFlight
 * picks a random unoccupied point of the wanted kind and queues Flying. FlyToPoint waits until
 * that behavior starts, flies an eased arc, releases the old point, then restarts SitAroundTimer,
 * which launches the next hop after a random pause. inFlightSequence blocks overlapping flights,
 * and shouldCheer steers landings toward cheering-only points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlyingCreature : Creature
{
	public enum eLandingPointDesire
	{
		Standard,
		StartingPoint,
		CheeringPoint
	}

	public float speed = 400f;

	public float sitAroundMin = 1f;

	public float sitAroundMax = 7f;

	public float chanceToGoToCheeringOnlyPoint = 0.5f;

	public AudioClip takeFlightClip;

	private LandingPoint currentLandingPoint;

	[Range(0f, 1f)]
	public float chanceToPlayClip = 0.7f;

	public float hopHeightXFactor = 0.2f;

	public float hopHeightBase = 50f;

	/// <summary>
	/// Queuing any behavior in this list also starts a flight; by default, using an item does this.
	/// </summary>
	public Creature.eBehavior[] extraFlightTriggeringBehaviors = new Creature.eBehavior[1]
	{
		Creature.eBehavior.ItemUsed
	};

	private bool shouldCheer;

	private bool inFlightSequence;

	public bool IsFlying
	{
		get
		{
			return this.currentBehaviorSet != null && this.currentBehaviorSet.behavior == Creature.eBehavior.Flying;
		}
	}

	public override void Init()
	{
		base.Init();
		this.StartFlight(eLandingPointDesire.StartingPoint);
	}

	protected override bool SetNextBehavior(Creature.eBehavior behavior)
	{
		if (Utilities.ContainsElement(this.extraFlightTriggeringBehaviors, behavior))
		{
			this.StartFlight();
		}
		return base.SetNextBehavior(behavior);
	}

	public void StartFlight()
	{
		this.StartFlight(eLandingPointDesire.Standard);
	}

	public void StartFlight(eLandingPointDesire landingDesire)
	{
		if (this.inFlightSequence)
		{
			return;
		}
		LandingPoint[] landingPoints = GameRoot.BackgroundManager.LandingPoints;
		// Standard matches points not reserved for cheering, StartingPoint matches starting
		// points, and CheeringPoint matches cheering-only points. Occupied points are always
		// excluded.
		IEnumerable<LandingPoint> freePoints = from p in landingPoints
		where ((landingDesire == eLandingPointDesire.Standard && !p.cheeringOnly) || (landingDesire == eLandingPointDesire.StartingPoint && p.startingPoint) || (landingDesire == eLandingPointDesire.CheeringPoint && p.cheeringOnly)) && !p.occupied
		select p;
		LandingPoint landingPoint = (freePoints.Count() <= 0) ? null : freePoints.Shuffle().First();
		if (landingPoint == null)
		{
			return;
		}
		this.SetNextBehavior(Creature.eBehavior.Flying);
		base.StartCoroutine(this.FlyToPoint(landingPoint));
	}

	private IEnumerator FlyToPoint(LandingPoint targetPoint)
	{
		this.inFlightSequence = true;
		targetPoint.occupied = true;
		// Waits for the behavior system to switch to Flying. If some other behavior gets queued
		// instead, the claimed point is released and the flight is dropped.
		while (!this.IsFlying)
		{
			if (this.nextBehavior != Creature.eBehavior.Flying)
			{
				this.inFlightSequence = false;
				if (targetPoint != null)
				{
					targetPoint.occupied = false;
				}
				yield break;
			}
			yield return null;
		}
		if (this.currentLandingPoint != null)
		{
			this.currentLandingPoint.occupied = false;
		}
		if (this.chanceToPlayClip > 0f && UnityEngine.Random.value <= this.chanceToPlayClip)
		{
			Utilities.PlaySoundOn(this.takeFlightClip, base.gameObject, GameRoot.DefaultFXVolume);
		}
		this.currentLandingPoint = targetPoint;
		Vector3 targetPos = targetPoint.transform.position;
		Vector3 startingPos = base.transform.position;
		this.sprite.HFlip(startingPos.x > targetPos.x);
		// Wider moves arc higher: a 200-unit horizontal move with the defaults peaks at 200*0.2+50
		// = 90 units.
		float hopMaxHeight = Mathf.Abs(startingPos.x - targetPos.x) * this.hopHeightXFactor + this.hopHeightBase;
		// Starting one scaled frame below zero places the creature at its start on the first pass.
		float t = -Time.deltaTime * GameRoot.EnemySpawnerMain.timeScale;
		float duration = Vector3.Distance(startingPos, targetPos) * 1.3f / this.speed;
		while (t < duration)
		{
			t += Time.deltaTime * GameRoot.EnemySpawnerMain.timeScale;
			float pct = Mathf.Clamp01(t / duration);
			float easedPct = Utilities.EaseOut(0f, 1f, pct);
			// The term -(2e-1)^2+1 is 0 at both ends and 1 halfway; for example, easedPct 0.25
			// gives 0.75 of the peak height.
			base.transform.position = Vector3.Lerp(startingPos, targetPos, easedPct) + new Vector3(0f, hopMaxHeight * (-(2f * easedPct - 1f) * (2f * easedPct - 1f) + 1f), 0f);
			yield return null;
		}
		this.sprite.HFlip(false);
		this.inFlightSequence = false;
		this.UnlockActiveBehavior(Creature.eBehavior.Flying);
		// Cheers or idles only if nothing else is queued, and falls back to idle when cheering
		// cannot start.
		if (this.nextBehavior == Creature.eBehavior.None)
		{
			bool started = this.SetNextBehavior(this.shouldCheer ? Creature.eBehavior.CheerForRound : Creature.eBehavior.Idle);
			if (!started)
			{
				this.SetNextBehavior(Creature.eBehavior.Idle);
			}
		}
		base.StopCoroutine("SitAroundTimer");
		base.StartCoroutine("SitAroundTimer");
		yield break;
	}

	protected IEnumerator SitAroundTimer()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(this.sitAroundMin, this.sitAroundMax));
		this.StartFlight((!this.shouldCheer) ? eLandingPointDesire.Standard : eLandingPointDesire.CheeringPoint);
		yield break;
	}

	public override void Cheer()
	{
		this.shouldCheer = true;
		// Only a roll above chanceToGoToCheeringOnlyPoint flies at once, which is half the time
		// with the default 0.5. Otherwise the next sit-around hop targets a cheering point.
		if (UnityEngine.Random.value > this.chanceToGoToCheeringOnlyPoint)
		{
			this.StartFlight(eLandingPointDesire.CheeringPoint);
		}
		base.Cheer();
	}

	public override void EndCheering()
	{
		base.EndCheering();
		this.shouldCheer = false;
	}

	protected void Update()
	{
		// A creature resting on a cheering-only point outside a cheer leaves for a standard point
		// whenever the player's color is not black.
		if (this.currentBehaviorSet != null && this.currentBehaviorSet.behavior != Creature.eBehavior.Flying && this.currentBehaviorSet.behavior != Creature.eBehavior.CheerForRound && this.currentLandingPoint != null && this.currentLandingPoint.cheeringOnly && GameRoot.PlayerMain.TrueColor != Color.black)
		{
			this.StartFlight();
		}
	}
}
