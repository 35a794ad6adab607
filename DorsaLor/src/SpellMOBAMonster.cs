/*
 * Makes a monster attack that has no projectile: once the base server creation succeeds, the
 * effect goes straight onto the preset m_Target.
 */
using System;
using UnityEngine;
using DorsaLor;

using Type = System.Int32;
using Types = System.Byte;

public class SpellMOBAMonster : ActiveSpell
{
	public SpellMOBAMonster(int damage, float cooldown)
	{
		m_Damage = damage;
		c_CooldownSpell = cooldown;
	}
	
    /// <summary>
    /// Set from outside before casting; when it is null, creation succeeds but nothing is applied.
    /// </summary>
    public BaseObject m_Target;
	    
	public override bool CreateSpellFromServer(UInt16 creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
            return false;

        if (m_Target != null)
        {
            ApplyEffectOnTargetEnemy(m_Target);
        }

        return true;
    }
}
