/*
 * Makes a debuff that multiplies every damage value passing through it by one plus a fraction, and
 * shows an effect that follows the target while attached.
 */
using UnityEngine;

public class DebuffBloodBoil : DebuffBase
{
    private float m_DamageIncrease;
    private GameObject m_Obj;

    public DebuffBloodBoil(float duration, float dmgIncrease)
    {
        m_DamageIncrease = dmgIncrease;
        SetDuration(duration);
    }

    public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
    {
        // Example: an increase of 0.25 turns 100 into 125; the cast truncates, so 33 becomes 41
        // rather than 41.25.
        damageValue = (int)(damageValue*(1.0f + m_DamageIncrease));
        return base.ChangeDamageValue(spell, ref damageValue, flag);
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        m_Obj = GetAppropriatePrefab(PrefabSpellsCommon.Lamia_BloodBoilEffect, PrefabSpellsCommon.Lamia_BloodBoilEffect);
        LocalTransformFollower track = m_Obj.GetComponent<LocalTransformFollower>();
        track.SetParent(m_Target.m_Transform);
    }

    protected override void DetachAnimation()
    {
        base.DetachAnimation();

        if (m_Obj != null)
        {
            PrefabsBuffer.LetPrefabGo(m_Obj);
            m_Obj = null;
        }
    }
}
