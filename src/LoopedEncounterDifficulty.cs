/*
 * Pairs an encounter with maximum speed and spawn factors and their playtime curves.
 */
using System;
using UnityEngine;

[Serializable]
public class LoopedEncounterDifficulty
{
	public Encounter encounter;

	public float speedFactorMax;
	public float spawnFactorMax;
	
	public AnimationCurve playtimeSpeedIncrease;
	public AnimationCurve playtimeSpawnIncrease;	
}
