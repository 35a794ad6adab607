/*
 * Moves the object in a straight line toward the closest mob carrying m_FollowTag within
 * m_SearchRadius, refreshing that choice once per SearchTargetPeriod, on the decision-making
 * instance only.
 */
using UnityEngine;

public class GameAIFollower : GameMobBase
{
    const float SearchTargetPeriod = 1.0f;
    /// <summary>
    /// Starts at 0, so the first update searches at once.
    /// </summary>
    float m_TimeToSearhLeft = 0;

    BaseObject m_Target;

    public BaseObject.MobTag m_FollowTag;

    public float m_SearchRadius = 50.0f;
    public float m_Velocity = 10.0f;

    Vector3 m_InitialPosition;

    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;

        m_InitialPosition = m_Transform.position;

        return true;
    }

    /// <summary>
    /// Clears the target and returns to the position recorded in InitObject.
    /// </summary>
    public void Reset()
    {
        m_Target = null;

        m_Transform.position = m_InitialPosition;
    }

    public override void UpdateObject(float deltaTime)
    {
        base.UpdateObject(deltaTime);

        if (m_MyGameManager.IsResponsibleForDecisions())
        {
            m_TimeToSearhLeft -= deltaTime;
            if (m_TimeToSearhLeft <= 0.0f)
            {
                m_TimeToSearhLeft = SearchTargetPeriod;

                // A failed search sets the target to null, and movement stops until the next
                // search.
                m_Target = SpellCastArea.GetClosestMobInRadius(this, m_Transform.position, m_SearchRadius, m_FollowTag);
            }

            if (m_Target != null)
            {
                // Each step is m_Velocity times the frame time, e.g. 10 * 0.02 = 0.2 units, with
                // no stopping distance.
                Vector3 dir = (m_Target.m_Transform.position - m_Transform.position).normalized;

                m_Transform.position = m_Transform.position + dir * m_Velocity * deltaTime;
            }
        }
    }
}
