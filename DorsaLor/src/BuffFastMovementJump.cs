/*
 * Turns the fast-movement charge into a jump. Position moves linearly from the start point to the
 * end point, while an extra offset along the target's up vector follows a parabola under gravity
 * c_g. CalculateDuration derives the movement time from distance and charge speed. AddBuffMethod
 * sets the launch speed from whatever m_MovementDuration holds at that moment. If the target is a
 * mob, its animation gets the current height each step and is reset to zero when charging stops.
 */
using UnityEngine;

public class BuffFastMovementJump : BuffFastMovement
{
    const float SpeedScale = 1.0f;

    float m_ChargeYSpeed;
    MobAnimation m_Animation;

    public float c_g = 20;

    public BuffFastMovementJump(float duration) : base(duration)
    {
    }

    protected override BuffFastMovement AddBuffMethod(BaseObject target)
    {
        // Launch speed that brings the arc back to zero height at m_MovementDuration. Height h(t)
        // = t*(v - g*t/2) is zero at t = 2v/g. For example, c_g 20 and a duration of 1 give v 10
        // and a peak height of 2.5 at t 0.5.
        m_ChargeYSpeed = c_g * m_MovementDuration / 2;
        return base.AddBuffMethod(target);
    }

    protected override void CalculateDuration()
    {
        m_MovementDuration = (m_EndPoint - m_StartPoint).magnitude / m_ChargeSpeed;

        SetDuration(m_MovementDuration / SpeedScale);
    }

    protected override void CalculatePosition(float deltaTime)
    {
        if (m_Charging)
        {
            float delta = deltaTime * SpeedScale;

            float primeTime = m_CurrentTime / m_MovementDuration;
            if (primeTime < 0.5f)
            {
                // In the first half, time runs faster. The factor 2 - sin(pi*p) is 2 at takeoff
                // and falls to 1 at the midpoint; the second half runs at plain speed.
                delta *= 2 - Mathf.Sin(primeTime * Mathf.PI);
            }

            m_CurrentTime += delta;

            float t = m_CurrentTime / m_MovementDuration;

            // At the end the time is clamped to the duration and the charge stops, so no position
            // past the end point is ever set.
            if (t >= 1f)
            {
                t = 1f;
                m_StopCharging = true;
                m_CurrentTime = m_MovementDuration;
                StopCharging();
            }
            else
            {
                Vector3 pos = m_StartPoint * (1 - t) + m_EndPoint * t;
                float val = m_CurrentTime * (m_ChargeYSpeed - c_g * m_CurrentTime / 2);
                pos += val * m_Target.m_Transform.up;

                Vector3 oldPos = m_Target.GetLocalPosition();
                if (m_Target.TryToSetLocalPosition(pos))
                {
                    // The model only turns when the move succeeded, facing its movement projected
                    // onto the plane normal to its up vector.
                    m_Target.m_Transform.LookAt(pos + PhysicsManager.GetLookVectorProjection(pos - oldPos, m_Target.m_Transform.up), m_Target.m_Transform.up);
                }
                m_ParentBody.velocity = Vector3.zero;

                if (m_Animation != null)
                    m_Animation.HeightOfTheModelWasChanged(val);
            }
        }
    }

    protected override void AttachAnimation()
    {
        base.AttachAnimation();

        GameMobBase _Parent = m_Target as GameMobBase;
        if (_Parent != null)
            m_Animation = _Parent.m_MobAnimation;
    }

    public override void StopCharging()
    {
        base.StopCharging();
        if (m_Animation != null)
            m_Animation.HeightOfTheModelWasChanged(0);
    }

}
