/*
 * A bomb trap. It creates a SpellBomb with the level's damage before the base setup fills in its
 * delay, parent and radius. After casting, it hides the bomb visual once the spell's execution
 * delay has passed, or 0.5 s if there is no spell.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSONExt;

public class TrapBomb : TrapBuilding
{
	public TrapBomb()
	{
	}

	protected override void PrepareTrapSpell(BuildingsInfo.BuildingInfoTrapBase info)
	{
		m_Spell				= new SpellBomb(info.m_Damage, 0, 0);
		base.PrepareTrapSpell(info);
	}

	protected override SpellType GetSpellType()
	{
		return SpellType.Trap_Bomb;
	}

	protected override void CastSpell()
	{
		base.CastSpell();

		StartCoroutine(HideBomb(m_Spell == null ? 0.5f : m_Spell.c_SpellExecutionDelay));
	}

	System.Collections.IEnumerator HideBomb(float time)
	{
		yield return new WaitForSeconds(time);

		m_Info.HideVisual(); // hide the bomb after explossion
	}
}
