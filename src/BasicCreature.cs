/*
 * A creature that begins with its entrance behavior once initialized.
 */
using UnityEngine;

public class BasicCreature : Creature
{
	public override void Init()
	{
		base.Init();

		SetNextBehavior(Creature.eBehavior.Entrance);
	}
}
