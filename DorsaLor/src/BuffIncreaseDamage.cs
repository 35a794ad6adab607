/*
 * Raises outgoing damage: after the base adjustment, the damage is multiplied by (1 +
 * m_DamageIncrease), and the base's flag is returned unchanged.
 */
using UnityEngine;


public class BuffIncreaseDamage : BuffBase
{
    public float m_DamageIncrease;

    public BuffIncreaseDamage(float duration, float damageIncrease)
    {
        m_DamageIncrease = damageIncrease;
        SetDuration(duration);
    }

    //
    // overrides
    //
    public override byte ChangeOutgoingDamageValue(ElementBase spell, ref int damageValue)
    {
        byte increasedDamage = base.ChangeOutgoingDamageValue (spell, ref damageValue);

        // Example: 0.25 on 80 damage gives 100; a fractional result is truncated by the int cast.
        damageValue = (int)(damageValue * (1 + m_DamageIncrease));

        return increasedDamage;
    }
}
