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
			Vector3 vector = m_Target.m_Transform.position - m_Transform.position;
			float magnitude = vector.magnitude;
			float num = Time.deltaTime * m_Velocity;
			Vector3 vector2 = vector.normalized * num;
			// Snap onto the target when this frame's step would reach or pass it, so the
			// projectile never overshoots.
			if (magnitude <= num)
			{
				m_Transform.position = m_Target.m_Transform.position;
				TargetWasReached();
				return;
			}
			// Beyond 5 units on sphere physics, the step is turned perpendicular to gravity; a
			// step parallel to gravity becomes zero.
			if (m_Physics.IsSpherePhysics() && magnitude > 5f)
			{
				Vector3 gravityForPosition = m_Physics.GetGravityForPosition(m_Transform.localPosition);
				Vector3 vector3 = Vector3.Cross(vector2, gravityForPosition);
				vector3.Normalize();
				vector2 = Vector3.Cross(gravityForPosition, vector3) * vector2.magnitude;
			}
			m_Transform.position += vector2;
		}
	}
}
