/*
 * Keeps an object upright on spherical worlds. Each physics step, its up axis is turned to the
 * inverse of gravity at its position. The scale captured in Awake is restored on every enable,
 * undoing any scaling from a previous use.
 */
using UnityEngine;

public class Distribution : MonoBehaviour
{
    public float c_Velocity = 1;
    public float c_Scale = 1;

    protected Transform m_Transform;
    public PhysicsManager m_Physics;

    protected Vector3 m_InitialScale;

    void Awake()
    {
        m_Transform = transform;
        m_InitialScale = m_Transform.localScale;
    }

    protected void OnEnable()
    {
        m_Transform.localScale = m_InitialScale;
    }

    protected virtual void Start()
    {
        
    }

    protected virtual void FixedUpdate()
    {
        if (m_Physics.IsSpherePhysics())
        {
            Vector3 gravityNormalized = -m_Physics.GetGravityForPosition(m_Transform.localPosition);
            // The look direction is perpendicular to both the new up and the current right axis,
            // so the object keeps its heading around the up axis.
            m_Transform.LookAt(m_Transform.position - Vector3.Cross(gravityNormalized, m_Transform.right), gravityNormalized);
        }
    }


}
