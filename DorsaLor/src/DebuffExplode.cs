/*
 * Armor and resistance reduction that stacks only with other DebuffExplode instances.
 */
using UnityEngine;

public class DebuffExplode : DebuffReduceArmor
{
	public DebuffExplode (float duration, float reduction, int stacks) : base (duration, reduction, stacks)
	{

	}

	public override bool IsTheSameBuff (BuffBase buff)
	{
		// Matches by type alone, so any DebuffExplode, or a subclass of it, counts as the same
		// buff.
		return buff is DebuffExplode;
	}
}
