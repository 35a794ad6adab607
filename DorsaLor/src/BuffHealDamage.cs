/*
 * Combines a flat damage cut with a heal, each at most once per cooldown. ChangeDamageValue, when
 * the real-time cooldown has passed, subtracts m_DamageDecrease from the hit and sets
 * isDamageDecrease. The damage listener then calls ApplyEffectOnTargetFriend, which on the side
 * responsible for decisions heals only while that flag is set, clears it and uses a stack. Other
 * sides count stacks down and heal by the server value but never stop the buff. A refresh keeps
 * the larger values, restores stacks and resets the cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffHealDamage : BuffBase
{
    private int m_HealVal;
    private int m_DamageDecrease;
    private float m_Сooldown;

    /// <summary>
    /// -1 is below any real time value, so the first hit always counts as reduced.
    /// </summary>
    private float m_NextDamageDecrease = -1f;
    private bool isDamageDecrease = false;

    public BuffHealDamage(float duration, int damageDecrease, int healVal, float cooldown, short stackCount)
    {
        SetDuration(duration);
        m_HealVal = healVal;
        m_DamageDecrease = damageDecrease;
        m_Сooldown = cooldown;
        m_MaxStacksCount = stackCount;
        m_StacksCount = m_MaxStacksCount;
    }

    protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
    {
        if (GetGameManager().IsResponsibleForDecisions())
        {
            // With no reduced hit since the last heal, the side responsible for decisions returns
            // 0 and heals nothing, which limits heals to one per cooldown window.
            if (!isDamageDecrease)
            {
                return 0;
            }

            isDamageDecrease = false;

            m_StacksCount--;
            if (m_StacksCount <= 0)
            {
                StopBuff();
                m_StacksCount = 0;
            }
        }
        else
        {
            // Only stacks are counted here; stopping the buff is left to the side responsible for
            // decisions.
            m_StacksCount--;
            if (m_StacksCount <= 0)
            {
                m_StacksCount = 0;
            }
        }

        SpellWaterBall.ApplyHealEffect(target, this);

        int healValue = damageFromServer > 0 ? damageFromServer : m_HealVal;
        target.AddHitPoints(this, ref flag, ref healValue);

        return SyncEffectOnTargetFriend(target, flag, (ushort)healValue);
    }

    public override void UpdateBuffIfNecessary(BuffBase spell)
    {
        BuffHealDamage healSpell = spell as BuffHealDamage;

        if (healSpell == null)
            return;

        if (spell.GetDuration() > GetDuration())
            SetDuration(spell.GetDuration());


        if (healSpell._DamagePowered > _DamagePowered)
            _DamagePowered = healSpell._DamagePowered;

        if (healSpell._Damage > _Damage)
            _Damage = healSpell._Damage;


        if (healSpell.m_HealVal > m_HealVal)
            m_HealVal = healSpell.m_HealVal;

        // Resetting the timer lets the next hit after a refresh be reduced at once.
        m_NextDamageDecrease = -1f;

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
            if (target.HitPoints == 0)
                return;
            
            ApplyEffectOnTargetFriend(target);
        }
    }

    public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
    {   
        // Real time since startup, so the cooldown is not affected by the game's time scale.
        float t = Time.realtimeSinceStartup;

        if (m_NextDamageDecrease < t)
        {
            // Example: cooldown 2 and a hit at t = 10 means hits before t = 12 are neither reduced
            // nor arm a heal.
            m_NextDamageDecrease = t + m_Сooldown;

            isDamageDecrease = true;

            if (m_DamageDecrease > 0)
            {
                damageValue = damageValue - m_DamageDecrease;
                // Clamped at zero, e.g. a decrease of 30 on a 20-damage hit gives 0, and the hit
                // is reported as fully blocked.
                damageValue = damageValue > 0 ? damageValue : 0;

                if (damageValue == 0)
                {
                    return (byte)ElementBase.Flag.FULL_BLOCK;
                }
            }
        }

        return (byte)ElementBase.Flag.NONE;
    }
}
