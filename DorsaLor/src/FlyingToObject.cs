/*
 * Moves this object each frame toward m_Target at m_Velocity units per second. When the remaining
 * distance fits in one frame's step, it snaps onto the target and calls TargetWasReached, which by
 * default destroys the object.
 */
using UnityEngine;

public class FlyingToObject : VisualAnimation
{
	public BaseObject m_Target;

	public PhysicsManager m_Physics;

	public float m_Velocity = 10f;

	protected virtual void TargetWasReached()
	{
		Object.Destroy(base.gameObject);
	}

	private void Update()
	{
		if (!(m_Target == null))
		{
			Vector3 toTarget = m_Target.m_Transform.position - m_Transform.position;
			float magnitude = toTarget.magnitude;
			float stepLength = Time.deltaTime * m_Velocity;
			Vector3 step = toTarget.normalized * stepLength;
			if (magnitude <= stepLength)
			{
				m_Transform.position = m_Target.m_Transform.position;
				TargetWasReached();
				return;
			}
			if (m_Physics.IsSpherePhysics() && magnitude > 5f)
			{
				Vector3 gravityForPosition = m_Physics.GetGravityForPosition(m_Transform.localPosition);
				// On spherical physics and farther than 5 units from the target, the step is
				// turned to lie perpendicular to the local gravity while keeping its length, so
				// the flight follows the sphere's surface.
				Vector3 sideAxis = Vector3.Cross(step, gravityForPosition);
				sideAxis.Normalize();
				step = Vector3.Cross(gravityForPosition, sideAxis) * step.magnitude;
			}
			m_Transform.position += step;
		}
	}
}
