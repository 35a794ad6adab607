/*
 * Shield buff that soaks up incoming damage from a pool of points, lets through only what the pool
 * can't cover, and reports how much of the pool is left for the GUI it registers in
 * AttachAnimation.
 */
using UnityEngine;

public class BuffAbsorbDamage : BuffBase
{
    public int m_InitialDamageAbsorb;

	public BuffAbsorbDamage(float duration, int damage)
    {
        SetDuration(duration);
        m_InitialDamageAbsorb = m_Damage = damage;
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        // Refreshing the buff replaces only the current pool, not m_InitialDamageAbsorb.
        m_Damage = spell.m_Damage;
    }

    /// <summary>
    /// With 50 points left and a hit of 30, the pool drops to 20, the hit becomes 0 and 8 is
    /// returned. With a hit of 70, the pool drops to -20, 20 passes through, and the side that
    /// makes decisions stops the buff. An empty pool leaves the hit unchanged.
    /// </summary>
    public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
    {
        if (m_Damage > 0)
        {
            m_Damage -= damageValue;
            if (m_Damage > 0)
            {
                damageValue = 0;
                return 8;
            }
            else
            {
                damageValue = -m_Damage;

                if (GetGameManager().IsResponsibleForDecisions())
                    StopBuff();    
            }
        }

        return 0;
    }
	
	override protected void AttachAnimation()
	{
        GUIEventManager.OnObjBuffAbsorbDamageClbk(m_Parent, this);
  
	}

    public float GetAbsorbDamageProgress()
    {
        // The ratio is taken against the construction-time pool, and Clamp01 keeps it within 0..1
        // even after a refresh raises m_Damage above that.
        return Mathf.Clamp01( (float)m_Damage / (float)m_InitialDamageAbsorb);
    }
};
