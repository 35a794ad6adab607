/*
 * Active spell attack for a boss: its line-of-sight check runs only when the boss's conditions ask
 * it to avoid obstacles, and otherwise the way always counts as free.
 */
using UnityEngine;

public class AIBossAttack : AIActiveAttack
{
    GameAIBoss m_Boss;

    #region Public Methods

    public AIBossAttack(GameAIBase parent) : base(parent)
    {
        m_Boss = parent as GameAIBoss;
    }

    protected override bool WayIsFree(float deltaTime, float distance)
    {
        if (m_Boss.m_Conditions.AvoidObstacles)
            return base.WayIsFree(deltaTime, distance);

        return true;
    }

    #endregion
}
