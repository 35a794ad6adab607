/*
 * Moves a target in a straight line from a start point to an end point at m_ChargeSpeed, as a buff
 * whose duration is the travel time. InitCharging picks the start point, derives the duration,
 * stops any fast-movement buff already on the target, puts the target at the start and then
 * attaches this buff. AddBuff turns charging on and makes the target's rigidbody kinematic. Each
 * UpdateBuff advances m_CurrentTime and interpolates the position; when the fraction reaches 1, or
 * when the buff is removed, StopCharging puts the target at the end point and gives its rigidbody
 * back to physics.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffFastMovement : BuffCastingStun
{
    protected bool m_StopCharging = false;

    private bool _Charging = false;
    /// <summary>
    /// Besides storing the flag, the setter tells a GameMobBase target to ignore sync while
    /// charging, so clearing the flag releases sync again.
    /// </summary>
    protected bool m_Charging
    {
        get
        {
            return _Charging;
        }
        set
        {
            _Charging = value;
            GameMobBase mob = m_Target as GameMobBase;
            if (mob != null)
            {
                mob.m_IgnoreSyncBecauseOfSpell = _Charging;
            }
        }
    }

    public float m_ChargeSpeed = 30;

    public float m_CurrentTime = 0;
    public Vector3 m_StartPoint, m_EndPoint;
    protected float m_MovementDuration = 0;

    protected Rigidbody m_ParentBody = null;

    public BuffFastMovement(float duration)
        : base(duration)
    {
        m_ShowIcon = false;
    }

    //
    // public methods
    //
    public void PrepareCharging(Vector3 firstPoint, Vector3 secondPoint, BaseObject target)
    {
        InitCharging(firstPoint, secondPoint, target);
    }

    //
    // private methods
    //
    protected virtual BuffFastMovement AddBuffMethod(BaseObject target)
    {
        return target.AddBuff(this) as BuffFastMovement;
    }

    protected virtual void CalculateDuration()
    {
        // Travel time is distance over speed, e.g. 60 units at speed 30 gives 2 seconds. A zero
        // distance gives a zero duration, so the first update with a positive deltaTime divides to
        // infinity and stops the charge at once.
        m_MovementDuration = (m_EndPoint - m_StartPoint).magnitude / m_ChargeSpeed;
        SetDuration(m_MovementDuration);
    }

    public virtual BuffFastMovement InitCharging(Vector3 firstPoint, Vector3 secondPoint, BaseObject target)
    {
        // If the target is already within 2 units of firstPoint (squared distance under 4), its
        // real position is used as the start so it does not jump; otherwise it is placed at
        // firstPoint.
        if ((target.GetLocalPosition() - firstPoint).sqrMagnitude < 4)
        {
            m_StartPoint = target.GetLocalPosition();
        }
        else
        {
            m_StartPoint = firstPoint;
        }
        m_EndPoint = secondPoint;
        CalculateDuration();

        m_CurrentTime = 0;
        // Any fast-movement buff already on the target is stopped and removed before this one is
        // added.
        BuffBase buff = target.GetFastMovementBuff();
        if (buff != null)
        {
            buff.StopAndRemoveBuff();
        }

        target.TryToSetLocalPosition(m_StartPoint); // declare starting point

        return AddBuffMethod(target);
    }

    //
    // overrides
    //
    public override void AddBuff(List<BuffBase> buffList)
    {
        base.AddBuff(buffList);

        m_StopCharging = false;
        m_Charging = true;

        // Kinematic while charging, so the rigidbody does not fight the positions set each frame;
        // StopCharging turns this back off.
        m_ParentBody = m_Target.GetComponent<Rigidbody>();
        if (m_ParentBody != null)
        {
            m_ParentBody.isKinematic = true;
        }
    }

    public override void RemoveBuff(List<BuffBase> buffList)
    {
        base.RemoveBuff(buffList);
        // Stopping here means a buff removed before arrival still puts the target at the end
        // point. If the charge already finished, m_Charging is false and this does nothing.
        StopCharging();        
    }

    public virtual void StopCharging()
    {
        if (m_Charging)
        {
            // The end point is applied only if the target accepts it; on sphere physics the
            // position is then pushed onto the planet surface, as its direction times
            // m_PlanetRadius.
            if (m_Target.TryToSetLocalPosition(m_EndPoint) && m_Target.m_MyGameManager.m_PhysicsManager.IsSpherePhysics())
            {
                Vector3 localPosition = m_Target.m_Transform.localPosition;
                Vector3 newWorldPosition = localPosition.normalized;
                m_Target.SetLocalPosition(newWorldPosition * m_Target.m_MyGameManager.m_PhysicsManager.m_PlanetRadius);
            }

            if (m_ParentBody != null)
            {
                m_ParentBody.velocity = Vector3.zero;
            }

            // Cleared before StopBuff, so a StopCharging reached again through removal returns at
            // the guard.
            m_Charging = false;
            StopBuff();

            if (m_ParentBody != null)
            {
                m_ParentBody.isKinematic = false;
            }
        }
    }

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);

        m_Target.FastMoving(m_ChargeSpeed);
        
        CalculatePosition(deltaTime);
    }

    public float GetMovementDuration()
    {
        return m_MovementDuration;
    }

    protected virtual void CalculatePosition(float deltaTime)
    {
        m_CurrentTime += deltaTime;

        if (m_Charging)
        {
            // Fraction of the path covered, e.g. 0.5 seconds into a 2-second charge gives 0.25, a
            // quarter of the way from start to end.
            float percent = m_CurrentTime / m_MovementDuration;
            if (percent >= 1)
            {
                percent = 1;
                m_StopCharging = true;
                StopCharging();
            }
            else
            {
                var newWorldPosition = Vector3.Lerp(m_StartPoint, m_EndPoint, percent);
                if (m_Target.m_MyGameManager.m_PhysicsManager.IsSpherePhysics())
                {
                    Vector3 newWorldPositionNormalized = newWorldPosition.normalized;
                    newWorldPosition = newWorldPositionNormalized * m_Target.m_MyGameManager.m_PhysicsManager.m_PlanetRadius;
                }
                
                Vector3 prevPos = m_Target.GetLocalPosition();
                if (m_Target.TryToSetLocalPosition(newWorldPosition))
                {
                    // Turns the target toward the step it just took, using the projection of that
                    // step for its current up vector, and keeps that up vector.
                    m_Target.m_Transform.LookAt(newWorldPosition + 
                        PhysicsManager.GetLookVectorProjection(newWorldPosition - prevPos, m_Target.m_Transform.up), m_Target.m_Transform.up);
                }

                if (m_ParentBody != null)
                {
                    // Velocity is zeroed every frame so no leftover physics motion adds to the
                    // scripted path.
                    m_ParentBody.velocity = Vector3.zero;
                }
            }
        }
    }
}
