/*
 * Simpler spell attack that reads only the first ability group. Once the base delay gate opens, it
 * picks one spell at random and casts it at once if it is ready, in range and has a free line.
 * Attack and neutral spells go at the target, and heal spells go to the most injured nearby
 * friend.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIPassiveAttack : AIAttackBehavior
{
    #region Public Methods
    public AIPassiveAttack(GameAIBase parent) : base(parent)
    {
    }

    public override bool Attack(float deltaTime)
    {
        if (!base.Attack(deltaTime))
            return false;

        if (m_Parent.m_MobAbility != null && m_Parent.m_MobAbility.m_MobGroups != null && m_Parent.m_MobAbility.m_MobGroups[0].m_Spells != null && m_Parent.m_MobAbility.m_MobGroups[0].m_Spells.Length > 0)
        {
            // Integer Random.Range excludes the maximum, so with three spells the index is 0, 1 or
            // 2.
            int spell_number = UnityEngine.Random.Range(0, m_Parent.m_MobAbility.m_MobGroups[0].m_Spells.Length);

            float currDistance = (m_Parent.m_Target.Enemy.m_Transform.position - m_Parent.m_Transform.position).magnitude;
            // Unlike the active attack, both range bounds use the centre distance, and the line
            // check runs that full distance.
            if (m_Parent.m_MobAbility.m_MobGroups[0].m_Spells[spell_number].m_Spell.IsSpellReady() && m_Parent.m_MobAbility.m_MobGroups[0].m_Spells[spell_number].m_Distance.x <= currDistance && m_Parent.m_MobAbility.m_MobGroups[0].m_Spells[spell_number].m_Distance.y >= currDistance && WayIsFree(deltaTime, currDistance))
            {
                switch (m_Parent.m_MobAbility.m_MobGroups[0].m_Spells[spell_number].m_Spell.CheckSpellClass())
                {
                    case SpellClass.Attack:
                    case SpellClass.Neutral:
                        m_Parent.m_MobAbility.m_MobGroups[0].m_Spells[spell_number].m_Spell.CreateSpell(m_Parent.m_Target.Enemy.GetLocalPosition(), true);

                        m_DelayBetweenAttacks = m_Parent.c_DelayBetweenAttacks + m_Parent.m_MobAbility.m_MobGroups[0].m_Spells[spell_number].m_SpellExecutionDelay;

                        break;

                    case SpellClass.Heal:
                        GameMobBase mob = null;

                        float healEfectiveness = 0.01f;

                        List<GameMobBase> friends = m_Parent.m_MyGameManager.GetAllFriendInRadius(m_Parent, m_Parent.m_Transform.position, m_Parent.c_FriendRadius);

                        foreach (GameMobBase item in friends)
                        {
                            // This is the missing health fraction: a friend at 30 of 100 HP scores
                            // 0.7. Only friends missing more than 1% can be picked, and the
                            // highest score wins.
                            float curMobHealEfect = 1f - (float)item.HitPoints / item.MaxHitPoints;

                            if (curMobHealEfect > healEfectiveness)
                            {
                                healEfectiveness = curMobHealEfect;

                                mob = item;
                            }
                        }

                        if (mob != null)
                        {
                            m_Parent.m_MobAbility.m_MobGroups[0].m_Spells[spell_number].m_Spell.CreateSpell(mob.GetLocalPosition(), true);

                            m_DelayBetweenAttacks = m_Parent.c_DelayBetweenAttacks + m_Parent.m_MobAbility.m_MobGroups[0].m_Spells[spell_number].m_SpellExecutionDelay;
                        }

                        break;
                }


                // True means a ready spell passed the checks, even when no heal target was found
                // and nothing was cast. In that case the delay stays open.
                return true;
            }
        }

        return false;
    }

    #endregion
}
