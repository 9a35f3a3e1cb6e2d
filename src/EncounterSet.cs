/// <summary>
/// Which encounter lists the EnemySpawner plays: one set per game mode.
/// </summary>
public enum EncounterSet
{
	Ramp,
	Insanity,
	Easy
}
