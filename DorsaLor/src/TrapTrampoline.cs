/*
 * A trampoline trap. It builds a SpellTrampoline from the trampoline level data. Unlike the base,
 * it casts from the casting point toward the trap's own position.
 */
using UnityEngine;

using SimpleJSONExt;

public class TrapTrampoline : TrapBuilding
{
	public TrapTrampoline()
	{
	}

	protected override void PrepareTrapSpell(BuildingsInfo.BuildingInfoTrapBase info)
	{
		var trampolineInfo	= info as BuildingsInfo.BuildingInfoTrapTrampolineBase;
		m_Spell				= new SpellTrampoline(info.m_Damage, trampolineInfo.m_Velocity,
													trampolineInfo.m_Distance, trampolineInfo.m_Radius);
		base.PrepareTrapSpell(info);
	}

	protected override SpellType GetSpellType()
	{
		return SpellType.Trap_Bomb;
	}

	protected override void CastSpell()
	{
		if (m_MyGameManager.IsResponsibleForDecisions())
		{
			m_Spell.m_Parent.SendSpellRequest(m_Spell, m_Info.GetCastingPoint() -
								m_MyGameManager.m_Transform.localPosition, GetLocalPosition());
		}
	}
}
