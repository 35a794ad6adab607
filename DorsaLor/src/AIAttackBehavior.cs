/*
 * Shared attack logic for AI mobs, made of a gate that holds attacks back until a delay has run
 * out, a line-of-sight test built from parallel rays, aiming helpers, and per-group conditions on
 * health, boss state and time since the target was set. Subclasses call Attack first and reset
 * m_DelayBetweenAttacks themselves after firing. The constructor subscribes to the parent's
 * target-detected and target-forget events, and both of them zero the time counter.
 */
using System;
using UnityEngine;

public class AIAttackBehavior
{
    #region Protected Members

    protected float m_DelayBetweenAttacks;

    protected GameAIBase m_Parent;

    private Ray[] m_AttackRays;

    private float m_RaysRad;

    private float m_TimeSinceSetTarget;

    #endregion

    #region Public Methods

    public AIAttackBehavior(GameAIBase parent)
    {
        m_Parent = parent;
        m_DelayBetweenAttacks = m_Parent.c_DelayBetweenAttacks;

        /// default rays number
        m_AttackRays = new Ray[3];

        /// radius of rays defines by parents size 
        Collider collider = m_Parent.GetComponent<Collider>();
        if (collider != null)
            m_RaysRad = collider.bounds.extents.x;

        m_Parent.AddTargetDetectedListener(SetTarget);
        m_Parent.AddTargetForgetListener(ClearTarget);
    }

    public virtual void RemoveSubscriptions()
    {

    }

    protected void SetTarget(BaseObject target)
    {
        m_TimeSinceSetTarget = 0;
    }

    protected void ClearTarget()
    {
        m_TimeSinceSetTarget = 0;
    }

    protected void LookAtPoint(Vector3 pos)
    {
        var dir = m_Parent.m_MyGameManager.m_PhysicsManager.GetGravityForPosition(m_Parent.m_Transform.position);

        // The up vector for LookAt is the negated gravity at the parent's position, so the turn
        // follows local gravity rather than world up.
        m_Parent.m_Transform.LookAt(m_Parent.m_Transform.position + PhysicsManager.GetLookVectorProjection(pos - m_Parent.m_Transform.position, -dir), -dir);
    }

    protected virtual Vector3 CalcPredictionAttack()
    {
        float currDistance = (m_Parent.m_Target.Enemy.m_Transform.position - m_Parent.m_Transform.position).magnitude;
        float timeToReachTarget = currDistance / m_Parent.c_AttackPredictionSpeed;

        Vector3 predictedPos = m_Parent.m_Target.Enemy.m_Transform.position + m_Parent.m_Target.Enemy.GetCurrentVelocityVector() * timeToReachTarget;
        float rndOffset = UnityEngine.Random.Range(0f, 1f);

        // Aims at a random point between the target's current and predicted positions. At distance
        // 20 and prediction speed 10 the lead time is 2, so a velocity of (3, 0, 0) puts the
        // prediction 6 units ahead on x.
        return Vector3.Slerp(m_Parent.m_Target.Enemy.m_Transform.position, predictedPos, rndOffset);
    }

    public virtual bool Attack(float deltaTime)
    {
        if (m_Parent.m_Target == null)
            return false;

        m_TimeSinceSetTarget += deltaTime;

        // The delay is not reset here. Starting from 1.0 with steps of 0.25, this returns false
        // four times and then true.
        if (m_DelayBetweenAttacks <= 0)
            return true;

        m_DelayBetweenAttacks -= deltaTime;

        return false;

    }

    protected virtual bool WayIsFree(float deltaTime, float distance)
    {
        RaycastHit hit;

        var dir = -m_Parent.m_MyGameManager.m_PhysicsManager.GetGravityForPosition(m_Parent.m_Transform.position);
        m_AttackRays[0].origin = m_Parent.m_Transform.position + dir * 1.5f + m_Parent.m_Transform.right * m_RaysRad;

        for (int i = 0; i < m_AttackRays.Length; i++)
        {
            if (i > 0)
                m_AttackRays[i].origin = m_AttackRays[0].origin - m_Parent.m_Transform.right * (2 * m_RaysRad / (m_AttackRays.Length - 1)) * i;

            // Each ray points along the line from the parent's position to the target, not from
            // its own origin. A hit on anything other than the target's real object blocks the
            // way.
            m_AttackRays[i].direction = (m_Parent.m_Target.Enemy.m_Transform.position - m_Parent.m_Transform.position).normalized;

            if (PhysicsManager.CastAgainstStaticHardObstacles(m_AttackRays[i], out hit, distance, m_Parent.mobTag))
            {
                if (hit.transform != m_Parent.m_Target.Enemy.m_TrsRealGameObject)
                    return false;
            }
        }

        return true;
    }

    protected virtual bool isBossStatePass(int groupInd)
    {
        return m_Parent.m_MobAbility.m_MobGroups[groupInd].m_IsBossCond == m_Parent.IsInBossState();
    }

    /// <summary>
    /// HP progress is scaled to percent: at 0.45 the value is 45, which passes a minimum of 30 and
    /// fails a maximum of 40.
    /// </summary>
    protected virtual bool isMinHPPass(int groupInd) => m_Parent.GetHPProgress() * 100f >= m_Parent.m_MobAbility.m_MobGroups[groupInd].m_MinHPCond;

    protected virtual bool isMaxHPPass(int groupInd) => m_Parent.GetHPProgress() * 100f <= m_Parent.m_MobAbility.m_MobGroups[groupInd].m_MaxHPCond;

    protected virtual bool isTimePass(float deltaTime, int groupInd)
    {
        // A TimeCond of 0 always passes. The counter is shared by all groups and grows once a
        // frame in Attack, while a target is held.
        if (m_TimeSinceSetTarget >= m_Parent.m_MobAbility.m_MobGroups[groupInd].m_TimeCond || m_Parent.m_MobAbility.m_MobGroups[groupInd].m_TimeCond == 0)
            return true;

        return false;
    }

    #endregion


}
