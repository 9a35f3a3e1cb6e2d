/*
 * Spawns creatures from configured packages as rounds advance and passes group events on to every
 * spawned creature. Start clears state and records the highest trigger round. Each
 * NewCreatureOpportunity call checks unspawned packages against the active game state. It spawns
 * every exact-round match, and otherwise spawns one random eligible package. The spawned flag
 * keeps a package from spawning again until ClearCreatures resets it. The cheering flag lets late
 * arrivals join a cheer that is already running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CreatureManager : MonoBehaviour
{
	private static Transform creatureRootTransform;
	private List<Creature> spawnedCreatures = new List<Creature>();
	public List<CreaturePackage> creaturePackages;
	/// <summary>
	/// Start sets this to the largest trigger round, and reaching that round in Insanity completes
	/// the achievement.
	/// </summary>
	private int furthestRoundTriggered = int.MaxValue;
	public enum eCreatureSpawnType
	{
		OnRound,
		RandomAfterRound
	}
	[Serializable]
	public class CreaturePackage
	{
		public GameObject creaturePrefab;
		public string name = "Creature";
		public CreatureTrigger[] triggers;
		[NonSerialized]
		public bool spawned;
	}
	[Serializable]
	public class CreatureTrigger
	{
		public eGameStateType gameState = eGameStateType.Insanity;
		public eCreatureSpawnType spawnType = eCreatureSpawnType.RandomAfterRound;
		public int round = -1;
	}

	private bool isCheering;

	private void Start()
	{
		this.ClearCreatures();
		// Flattens every package's trigger array and takes the highest round; for example, rounds
		// -1, 3 and 8 give 8.
		this.furthestRoundTriggered = (from trigger in (from pkg in this.creaturePackages
			select pkg.triggers).SelectMany((CreatureTrigger[] x) => x)
			select trigger.round).Max();
	}

	public void NewCreatureOpportunity(int round)
	{
		List<CreaturePackage> randomCandidates = new List<CreaturePackage>();
		bool spawnedOnRound = false;
		foreach (CreaturePackage cp in this.creaturePackages)
		{
			if (!(cp.creaturePrefab == null) && !cp.spawned)
			{
				// The breaks make only the first fitting trigger count for a package. A
				// RandomAfterRound trigger with round 3 fits on round 3 and every later round, and
				// the default -1 fits on every round.
				foreach (CreatureTrigger trigger in cp.triggers)
				{
					if (GameStateManager.IsActive(trigger.gameState))
					{
						if (trigger.spawnType == eCreatureSpawnType.RandomAfterRound && round >= trigger.round)
						{
							randomCandidates.Add(cp);
							break;
						}
						if (trigger.spawnType == eCreatureSpawnType.OnRound && round == trigger.round)
						{
							this.SpawnCreaturePackage(cp);
							spawnedOnRound = true;
							break;
						}
					}
				}
			}
		}
		// A random spawn happens only when no OnRound trigger fired, so at most one random package
		// is added per call.
		if (!spawnedOnRound && randomCandidates.Count > 0)
		{
			this.SpawnCreaturePackage(randomCandidates[UnityEngine.Random.Range(0, randomCandidates.Count)]);
		}
		if (round == this.furthestRoundTriggered && GameRoot.LastGameTypePlayed == eGameStateType.Insanity)
		{
			Achievements.MarkComplete("AllAnimalsRevealed");
		}
	}

	private void SpawnCreaturePackage(CreaturePackage cp)
	{
		if (cp == null)
		{
			return;
		}
		base.StartCoroutine(this.SpawnCreaturePackageCoroutine(cp));
	}

	/// <summary>
	/// The only yield is the final yield break, so the whole body runs inside the StartCoroutine
	/// call.
	/// </summary>
	private IEnumerator SpawnCreaturePackageCoroutine(CreaturePackage cp)
	{
		cp.spawned = true;
		GameObject newCreatureGO = Utilities.InstantiateGameObject(cp.creaturePrefab, null);
		Creature newCreature = newCreatureGO.GetComponentInChildren<Creature>();
		newCreature.AssignManager(this);
		newCreature.Init();
		// A creature that arrives mid-cheer joins in at once if its cheerOnArrival flag is set.
		if (this.isCheering && newCreature.cheerOnArrival)
		{
			newCreature.Cheer();
		}
		this.spawnedCreatures.Add(newCreature);
		// The static root is created on the first spawn and then shared by all managers.
		if (CreatureManager.creatureRootTransform == null)
		{
			GameObject go = new GameObject("CreatureRoot");
			CreatureManager.creatureRootTransform = go.transform;
		}
		newCreatureGO.transform.parent = CreatureManager.creatureRootTransform;
		yield break;
	}

	public void StartCheering()
	{
		this.isCheering = true;
		foreach (Creature creature in this.spawnedCreatures)
		{
			creature.Cheer();
		}
	}

	public void StopCheering()
	{
		this.isCheering = false;
		foreach (Creature creature in this.spawnedCreatures)
		{
			creature.EndCheering();
		}
	}

	public void ScareAll()
	{
		foreach (Creature creature in this.spawnedCreatures)
		{
			creature.Scare();
		}
	}

	public void Excited()
	{
		foreach (Creature creature in this.spawnedCreatures)
		{
			creature.Excite();
		}
	}

	public void ItemDropped()
	{
		foreach (Creature creature in this.spawnedCreatures)
		{
			creature.ItemDropped();
		}
	}

	public void ItemUsed()
	{
		foreach (Creature creature in this.spawnedCreatures)
		{
			creature.ItemUsed();
		}
	}

	public void ClearCreatures()
	{
		foreach (Creature creature in this.spawnedCreatures)
		{
			UnityEngine.Object.Destroy(creature.gameObject);
		}
		this.spawnedCreatures.Clear();
		foreach (CreaturePackage package in this.creaturePackages)
		{
			package.spawned = false;
		}
	}
}
