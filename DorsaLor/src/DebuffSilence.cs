/*
 * Silence debuff: on start it stops the target's spells, on every update it keeps the target
 * silenced, and it pushes its remaining time to the GUI whenever it is attached or refreshed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebuffSilence : DebuffBase
{
    public DebuffSilence(float duration)
    {
        SetDuration(duration);
        m_BuffType = BuffType.DebuffSilcence;
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);
        // Passes itself so the target knows which debuff is silencing it.
        m_Target.SilenceObject(this);
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        // The parent spell is stopped before the base removal runs.
        m_ParentSpell.StopSpell();
        base.RemoveBuff(buffList);
    }

    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);
        m_Target.StopSpells();
    }

    override protected void DetachAnimation()
    {
        base.DetachAnimation();
        // The spell animation is stopped on the parent, not the target, and only when the parent
        // is a mob.
        GameMobBase mob = m_Parent as GameMobBase;
        if (mob != null)
            mob.StopSpellAnimation(m_ParentSpell.m_SpellType);
    }

    override protected void AttachAnimation()
    {
        base.AttachAnimation();
        GUIEventManager.OnObjEffectClbk(m_Target, FENNOVO.EffectStatusInfo.EffectType.Silence, GetDuration());
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        base.UpdateBuffIfNecessary(spell);
        // Refreshing resends the now-current remaining duration, so the GUI timer restarts.
        GUIEventManager.OnObjEffectClbk(m_Target, FENNOVO.EffectStatusInfo.EffectType.Silence, GetDuration());
    }
}
