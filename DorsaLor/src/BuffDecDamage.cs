/*
 * Debuff-style buff that cuts each incoming hit by a fixed fraction for its duration.
 */
using UnityEngine;

public class BuffDecDamage : BuffBase
{
    protected float m_DamageDecrease;


	public BuffDecDamage(float duration, float damageDecrease)
    {
        SetDuration(duration);
        m_DamageDecrease = damageDecrease;
    }

    public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
    {
        if(m_DamageDecrease > 0)
        {
            // The +0.2 nudges the value before truncation. For example, 100 with a 0.25 cut gives
            // 75.2, which becomes 75, and 7 with a 0.5 cut gives 3.7, which becomes 3.
            damageValue = (int)(damageValue * (1.0f - m_DamageDecrease) + 0.2f);
        }

        return 0;
    }
};
