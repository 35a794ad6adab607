/*
 * Spins the carrier two full turns over the buff's duration while it fires a ball spell along its
 * facing at even intervals.
 */
using UnityEngine;

public class BuffMassAttack : BuffCastingStun
{
    private const float TurnAngle = 360.0f;

    private SpellBallBase m_Spell;
    private float m_RotationSpeed;
    private float m_ShootDelay;
    private float m_Time;

    public BuffMassAttack(float duration, int count, SpellBallBase spell) : base(duration)
    {
        // For example, 4 s and 8 shots give one shot every 0.5 s. The first shot fires on the
        // first update because m_Time starts at zero, and at most one shot fires per update.
        m_ShootDelay = duration / count;
        m_Spell = spell;
        m_RotationSpeed = TurnAngle / duration * 2.0f;
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        m_Time += deltaTime;
        if (m_Time >= 0)
        {
            m_Time -= m_ShootDelay;
            m_Parent.SendSpellRequest(m_Spell, m_Parent.GetLocalPosition(),
                m_Parent.GetLocalPosition() + m_Parent.m_Transform.forward);
        }

        m_Parent.m_Transform.Rotate(Vector3.up, deltaTime * m_RotationSpeed);
    }
}
