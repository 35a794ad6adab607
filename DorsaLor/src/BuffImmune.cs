/*
 * Makes the target immune: it registers immunity on add and removes it on remove, marks the target
 * immune every update, and turns every incoming hit into zero damage with a full-block flag.
 * Attaching and refreshing both send the GUI an immune effect with the current duration, so the
 * display follows a reapplied buff.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffImmune : BuffBase
{
    public BuffImmune()
    {
    }

    public BuffImmune(float duration)
    {
        SetDuration(duration);
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        m_Target.ImmuneObject();
    }

    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);
        m_Target.AddImmune();
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);
        m_Target.RemoveImmune();
    }

    public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
    {
        damageValue = 0;
        // Every hit is fully blocked whatever its spell or flag.
        return (byte)ElementBase.Flag.FULL_BLOCK;
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();
        GUIEventManager.OnObjEffectClbk(m_Target, FENNOVO.EffectStatusInfo.EffectType.Immune, GetDuration());
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        base.UpdateBuffIfNecessary(spell);
        GUIEventManager.OnObjEffectClbk(m_Target, FENNOVO.EffectStatusInfo.EffectType.Immune, GetDuration());
    }
}
