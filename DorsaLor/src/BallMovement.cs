/*
 * Moves a projectile by its velocity each time UpdateBallMovement runs while it is active. Under
 * spherical physics it bends the velocity to stay tangent to the surface and can turn the object
 * to face along it. After AnimateFromPoint it also plays a short drop-down offset along the
 * gravity vector. InitBall sets the physics manager and activates movement. OnDisable and
 * TurnOffMovement stop it.
 */
using UnityEngine;

public class BallMovement : MonoBehaviour
{
    public PhysicsManager m_Physics;
    public Vector3 m_Velocity;
    public Transform m_Transform;
    public AreaSpellBallBase m_AreaSpell;
    public BaseObject m_ParentWhoLaunched;
    public float m_VelocityMagnitude;

    private const float DropDownAnimationTime = 0.5f;
    private const float DropDownAnimationKoeff = 3.1415f;

    private bool m_DropDown;
    private float m_DropDownDistance;
    private float m_CurDownTime;

    //для ориентации стрелок
    public bool m_NormalizeOrientation = false;

    protected bool m_Active;

    public virtual void ClearEffect()
    {
        m_Physics = null;
        m_ParentWhoLaunched = null;
    }

    public void AnimateFromPoint(Vector3 point)
    {
        m_CurDownTime = 0;
        m_DropDown = true;

        m_DropDownDistance = Vector3.Dot(point - m_Transform.localPosition, m_Transform.up);
        m_Transform.localPosition = point;
    }

	//v - в метрах в секунду
	public void InitBall(PhysicsManager phys, Vector3 velocity)
    {
        m_Physics = phys;
	    m_Velocity = velocity;
        m_VelocityMagnitude = velocity.magnitude;

        m_Active = true;
        m_DropDown = false;
	}
	
	void Awake()
	{
	    m_Transform = transform;
        m_AreaSpell = GetComponent<AreaSpellBallBase>();
	}

    protected virtual void OnDisable()
    {
        m_Active = false;
    }

    public void TurnOffMovement()
    {
        m_Active = false;
    }

    public virtual void UpdateBallMovement(float deltaTime)
	{
	    if (!m_Active)
	    {
	        return;
	    }

        m_Transform.localPosition += m_Velocity*deltaTime;

        Vector3 normalVector;
	    if (m_Physics.IsSpherePhysics())
	    {
	        normalVector = m_Physics.GetGravityForPosition(m_Transform.localPosition);
            Vector3 perpend = Vector3.Cross(m_Velocity, normalVector);
            perpend.Normalize();
            // Cross(v, n) is perpendicular to both vectors, and Cross(n, perp) lies in their plane
            // and is perpendicular to n, so the new velocity is the tangent direction scaled to
            // the old speed. If v is parallel to n the cross product is zero, and the velocity
            // becomes zero.
            m_Velocity = Vector3.Cross(normalVector, perpend)*m_Velocity.magnitude;

	        if (m_NormalizeOrientation)
	        {
                m_Transform.LookAt(m_Transform.localPosition + PhysicsManager.GetLookVectorProjection(m_Transform.forward, -normalVector), -normalVector);
	        }
           
        }

        // Анимированное появление сзади
        if (m_DropDown && m_CurDownTime < DropDownAnimationTime)
	    {
	        normalVector = m_Physics.GetGravityForPosition(m_Transform.localPosition);
	        // Adds the change in sin(t*k) each frame, so the steps add up to distance*sin(t*k);
	        // with k about π and the 0.5 s limit this reaches about the full distance. For
	        // example, at t=0.25 s the offset is about 0.71 of the distance.
	        m_Transform.localPosition += normalVector * m_DropDownDistance * (Mathf.Sin((m_CurDownTime + deltaTime) * DropDownAnimationKoeff) - Mathf.Sin(m_CurDownTime * DropDownAnimationKoeff));
            m_CurDownTime += deltaTime;
	    }
	}
}
