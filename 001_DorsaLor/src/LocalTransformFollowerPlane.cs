using UnityEngine;

public class LocalTransformFollowerPlane : LocalTransformFollower
{
	private float m_OffsetY;

	public override void SetParent (Transform p)
	{
		m_ParentTransform = p;
		m_Transform.SetParent (p.parent);
		m_Transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Keeps the parent's x and z with y fixed at m_OffsetY (0 by default). There is no null check,
	/// so SetParent must run before the first LateUpdate.
	/// </summary>
	protected override void LateUpdate ()
	{
		Vector3 localPos = m_ParentTransform.localPosition;
		localPos.y = m_OffsetY;
		m_Transform.localPosition = localPos;
	}

	public void ChangeOffset(float offset)
	{
		m_OffsetY = offset;
	}
}
