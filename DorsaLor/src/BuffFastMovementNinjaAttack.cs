/*
 * Adds one area hit to a fast movement. On the side responsible for decisions, once the covered
 * fraction of the movement reaches m_HitTime, it casts the parent spell over m_Radius at a point
 * m_HitTranslate in front of the caster. m_Attack makes the hit happen once per charge, and
 * InitCharging arms it again.
 */
using UnityEngine;

public class BuffFastMovementNinjaAttack : BuffFastMovement
{
    public float m_Radius;
    public float m_HitTranslate;
    public float m_HitTime;

    private bool m_Attack = true;

    public BuffFastMovementNinjaAttack(float duration, float radius, float speed)
        : base(duration)
    {
        m_ChargeSpeed = speed;
        m_Radius = radius;
    }

    //
    // overrides
    //
    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        GameManager manager = GetGameManager();
        if (manager.IsResponsibleForDecisions())
        {
            if (m_Attack)
            {
                // m_HitTime is a fraction of the movement, e.g. 0.5 on a 2-second charge fires
                // once m_CurrentTime reaches 1 second.
                if (m_CurrentTime / m_MovementDuration >= m_HitTime)
                {
                    m_Attack = false;
                    Vector3 localPosition = m_Parent.GetLocalPosition() + m_Parent.m_Transform.forward * m_HitTranslate;
                    SpellCastArea.CastSpellAreaAtPoint(m_ParentSpell, localPosition, m_Radius, (int)ElementBase.Flag.AREA_CAST);
                }
            }
        }
    }

    public override BuffFastMovement InitCharging(Vector3 firstPoint, Vector3 secondPoint, BaseObject target)
    {
        m_Attack = true;

        return base.InitCharging(firstPoint, secondPoint, target);
    }
}
