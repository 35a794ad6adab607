/*
 * Heals the target whenever it is hurt. On the side responsible for decisions, a damage listener
 * reacts to each non-debuff hit on a living target: it uses one stack, heals by m_Damage or by the
 * value sent from the server, and syncs the result. When the stacks run out the buff stops.
 * Applying the same heal again refreshes the stacks and keeps the larger duration and damage
 * values.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffHeal : BuffDecDamage
{
    public BuffHeal(float duration, int healVal, short stackCount) : base(duration, 0)
    {
        SetDuration(duration);
        m_Damage = healVal;
        m_MaxStacksCount = stackCount;
        m_StacksCount = m_MaxStacksCount;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        // The stack is used before healing, so the last stack still heals, e.g. with 3 stacks the
        // third hit heals and then stops the buff.
        m_StacksCount--;
        if (m_StacksCount <= 0)
        {
            StopBuff();
            m_StacksCount = 0;
        }

        SpellWaterBall.ApplyHealEffect(target, this);

        // A non-zero value from the server takes priority over the local heal value.
        int healValue = damageFromServer > 0 ? damageFromServer : m_Damage;
        target.AddHitPoints(this, ref flag, ref healValue);

        return SyncEffectOnTargetFriend(target, flag, (ushort) healValue);
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        BuffHeal healSpell = spell as BuffHeal;

        if (healSpell == null)
            return;

        if (spell.GetDuration() > GetDuration())
            SetDuration(spell.GetDuration());

        if (healSpell._DamagePowered > _DamagePowered)
            _DamagePowered = healSpell._DamagePowered;

        if (healSpell._Damage > _Damage)
            _Damage = healSpell._Damage;

        // A refresh always restores the full stack count.
        m_StacksCount = m_MaxStacksCount;
    }

    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);

        if (GetGameManager().IsResponsibleForDecisions())
        {
            m_Target.AddDamageHandlerListener(ParentDamaged);
        }
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);

        if (GetGameManager().IsResponsibleForDecisions())
        {
            m_Target.RemoveDamageHandlerListener(ParentDamaged);
        }
    }

    private void ParentDamaged(BaseObject target, ElementBase spell, int damage, byte flag)
    {
        if (!(spell is DebuffBase))
        {
            // A target whose hit points are already 0 is not healed.
            if (target.HitPoints == 0)
                return;
            
            ApplyEffectOnTargetFriend(target);
        }
    }
}
