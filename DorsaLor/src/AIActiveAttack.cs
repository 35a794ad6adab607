/*
 * Spell attack for an AI: it scans its ability groups for a ready spell in range and fires the
 * chosen spell after that spell's execution delay. Each call first passes the base gate on target
 * and attack delay. A pending cast then counts down frame by frame. Only when nothing is pending
 * are the group conditions, the line of sight and each spell's range checked, in that order.
 */
using UnityEngine;

public class AIActiveAttack : AIAttackBehavior
{
    #region Private Members

    AbilityBase.SpellBase m_CurrentlyCastingSpell;

    float m_TimeToCastSpell;

    #endregion


    #region  Public Methods
    public AIActiveAttack(GameAIBase parent) : base(parent)
    {

    }

    public override bool Attack(float deltaTime)
    {
        // A pending cast keeps counting only while this gate returns true, and the attack delay
        // stays at or below zero until the spell fires and resets it.
        if (!base.Attack(deltaTime))
            return false;

        if (m_CurrentlyCastingSpell != null)
        {
            m_TimeToCastSpell -= deltaTime;
            if (m_TimeToCastSpell <= 0.0f)
            {
                m_CurrentlyCastingSpell.m_Spell.CreateSpell(m_Parent.m_Target.Enemy.GetLocalPosition(), true);

                m_CurrentlyCastingSpell = null;

                m_DelayBetweenAttacks = m_Parent.c_DelayBetweenAttacks;

                return true;
            }

            return false;
        }

        float currDistance = (m_Parent.m_Target.Enemy.m_Transform.position - m_Parent.m_Transform.position).magnitude;
        float targetRadius = m_Parent.m_Target.Enemy.GetObjectRadius();
        // Range uses two measures: the minimum is checked against the centre distance, the maximum
        // against the distance to the target's surface. With a centre distance of 10 and a radius
        // of 2, a spell with range (5, 9) passes.
        float distance = currDistance - targetRadius;

        if (m_Parent.m_MobAbility != null && m_Parent.m_MobAbility.m_MobGroups != null && WayIsFree(deltaTime, distance))
        {
            for (int j = 0; j < m_Parent.m_MobAbility.m_MobGroups.Length; j++)
            {
                if (isMinHPPass(j) && isMaxHPPass(j) && isTimePass(deltaTime, j) && isBossStatePass(j))
                {
                    if (m_Parent.m_MobAbility.m_MobGroups[j].m_Spells != null)
                    {
                        foreach (AbilityBase.SpellBase spell in m_Parent.m_MobAbility.m_MobGroups[j].m_Spells)
                        {
                            if (spell.m_Spell.IsSpellReady() && spell.m_Distance.x <= currDistance && spell.m_Distance.y >= distance)
                            {
                                switch (spell.m_Spell.CheckSpellClass())
                                {
                                    case SpellClass.Attack:
                                    case SpellClass.Neutral:
                                    case SpellClass.Heal:
                                        m_CurrentlyCastingSpell = spell;
                                        m_TimeToCastSpell = spell.m_SpellExecutionDelay;
                                        break;
                                }

                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    #endregion

}
