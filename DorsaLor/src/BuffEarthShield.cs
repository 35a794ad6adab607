/*
 * A timed shield buff whose removal tells the parent's EarthBalls spell, if it has one, to remove
 * its big stones.
 */
using System.Collections.Generic;

public class BuffEarthShield : BuffBase
{
	public BuffEarthShield(float duration)
	{
		SetDuration(duration);
	}

	public override void RemoveBuff(List<BuffBase> buffList)
	{
		base.RemoveBuff(buffList);
		SpellEarthBalls spell = m_Parent.GetSpellByType(SpellType.EarthBalls) as SpellEarthBalls;
		if(spell != null)
		{
			spell.RemoveBigStones();
		}
	}
}
