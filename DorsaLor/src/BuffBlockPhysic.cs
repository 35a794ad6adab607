/*
 * Passive buff that can cancel physical hits that don't come from a DebuffBase: a random roll
 * below m_BlockChance sets the damage to 0, plays the owner's spell animation and returns flag 8.
 */
using System;
using UnityEngine;

public class BuffBlockPhysic : BuffBase
{

	float m_BlockChance;

	public BuffBlockPhysic(float blockChance)
	{
		m_BlockChance = blockChance;

		c_CooldownSpell = 0;
		m_Passive = true;
	}

	public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
	{
		if (spell.m_DamageType == DamageType.Physic)
		{
			DebuffBase damageDebuff = spell as DebuffBase;
			if (damageDebuff == null)
			{
				float rand = UnityEngine.Random.Range(0f, 1f);
				if (rand < m_BlockChance)
				{
					damageValue = 0;
					GameMobBase mob = m_Parent as GameMobBase;
					if (mob != null && mob.m_MobAnimation != null)
					{
						mob.m_MobAnimation.PlaySpellAnimation(this);
					}
					return 8;
				}
			}
		}
		return 0;
	}
}
