/*
 * Makes a mass buff whose friend buff is a BuffHealWaterShield built from the "count",
 * "hitpoints", "damage2" and "period" values. It exposes heal and damage-reduction getters and
 * increasers for the IHealSpell and IAbsortDamageSpell interfaces and for the UI.
 */
using UnityEngine;
using System;
using DorsaLor;


using Type = System.Int32;
using Types = System.Byte;


public class SpellMonkWaterShield : SpellMassBuff, IHealSpell, IAbsortDamageSpell
{
    private int      m_HealVal = 0;
    private int      m_DamageDecrease = 0;
    private float    m_BuffCooldown = 0;
    private short    m_StackCount = 0;
    
    BuffHealWaterShield m_BuffHeal;

    public SpellMonkWaterShield(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
        : base(json, baseJson)
    {
        m_StackCount = (short)GetValueForKey("count", json, baseJson).AsInt;
        m_HealVal = GetValueForKey("hitpoints", json, baseJson).AsInt;
        m_DamageDecrease = GetValueForKey("damage2", json, baseJson).AsInt;
        m_BuffCooldown = GetValueForKey("period", json, baseJson).AsFloat;
    }
    
    protected override BuffBase MakeFriendBuff()
    {
        // Reads the current fields, so AddHealVal and DecDamage affect only buffs made after those
        // calls.
        return new BuffHealWaterShield(m_Duration, m_DamageDecrease, m_HealVal, m_BuffCooldown, m_StackCount);
    }
    
    public void AddHealVal(int healVal)
    {
        m_HealVal += healVal;
    }

    public int GetHealVal()
    {
        return m_HealVal;
    }
    
    public void DecDamage(int damageDecrease)
    {
        // Despite the name, this increases the stored damage reduction.
        m_DamageDecrease += damageDecrease;
    }

    public int GetDamageDecrease()
    {
        return m_DamageDecrease;
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        // Fills its own placeholders before the base, so the base receives text already filled
        // with these values.
        loc = loc.Replace("[duration]", m_Duration.ToString());
        loc = loc.Replace("[damage2]", m_DamageDecrease.ToString());
        loc = loc.Replace("[hitpoints]", m_HealVal.ToString());
        loc = loc.Replace("[count]", m_StackCount.ToString());

        return base.InsertParamsInLocalization(loc, player);
    }

    public override float GetResistanceForUI()
    {
        return GetDamageDecrease();
    }

    public override float GetHitpointForUI()
    {
        return GetHealVal();
    }
}
