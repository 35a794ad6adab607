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
	/// Keeps the parent's x and z with y fixed at m_OffsetY (0 by default). Without a parent,
	/// the base class handling is used instead.
	/// </summary>
	protected override void LateUpdate ()
	{
		if (m_ParentTransform == null)
		{
			base.LateUpdate ();
			return;
		}
		Vector3 localPos = m_ParentTransform.localPosition;
		localPos.y = m_OffsetY;
		m_Transform.localPosition = localPos;
	}

	public void ChangeOffset(float offset)
	{
		m_OffsetY = offset;
	}
}
