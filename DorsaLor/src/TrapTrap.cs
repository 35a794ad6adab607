/*
 * A holding trap. It creates a SpellTrapTrap from the level's damage and duration before the base
 * setup; casting is the base trap behaviour.
 */
using UnityEngine;

using SimpleJSONExt;

public class TrapTrap : TrapBuilding
{
	public TrapTrap()
	{
	}

	protected override void PrepareTrapSpell(BuildingsInfo.BuildingInfoTrapBase info)
	{
		var trapInfo	= info as BuildingsInfo.BuildingInfoTrapTrapBase;
		m_Spell			= new SpellTrapTrap(info.m_Damage, trapInfo.m_Duration);
		base.PrepareTrapSpell(info);
	}

	protected override SpellType GetSpellType()
	{
		return SpellType.Trap_Bomb;
	}

	protected override void CastSpell()
	{
		base.CastSpell();
	}
}
