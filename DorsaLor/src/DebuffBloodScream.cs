/*
 * Extends silence by also locking the player's own control and making them wander. Every 0.5 to 1
 * s it picks a random direction from the player's forward and right vectors and drives the move
 * vector along it at the current velocity. Non-player targets only get the silence.
 */
using UnityEngine;

public class DebuffBloodScream : DebuffSilence
{
    private GamePlayer m_Player;
    private const float TimeToRunMin = 0.5f;
    private const float TimeToRunMax = 1.0f;
    private float m_TimeToRunLeft;
    private Vector3 m_LastDirection;

    public DebuffBloodScream(float duration) : base(duration)
    {
    }

    public override void AddBuff(System.Collections.Generic.List<BuffBase> buffList)
    {
        base.AddBuff(buffList);
        m_Player = m_Target as GamePlayer;        
        if (m_Player != null)
        {
            m_Player.m_LockPlayer = true;  
        }
    }

    public override void RemoveBuff(System.Collections.Generic.List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);
        if (m_Player != null)
        {
            m_Player.m_LockPlayer = false;
        }
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);
        if (m_Player != null)
        {
            m_TimeToRunLeft -= deltaTime;
            if (m_TimeToRunLeft <= 0)
            {
                // m_TimeToRunLeft starts at 0, so a direction is picked on the first update.
                m_TimeToRunLeft = Random.Range(TimeToRunMin, TimeToRunMax);
                float a = Random.Range(-1.0f, 1.0f);
                float b = Random.Range(-1.0f, 1.0f);
                m_LastDirection = (m_Player.GetFaceForwardVector()*a + m_Player.GetFaceRightVector()*b).normalized;
            }
            m_Player.m_MoveVector = m_LastDirection*m_Player.GetCurrentVelocity();
        }
    }
}
