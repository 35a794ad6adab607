/*
 * Also copies the target's local rotation every frame, so the identity rotation set in SetParent
 * lasts only until the first LateUpdate.
 */
using UnityEngine;

public class LocalTransformFollowerWithRotation : LocalTransformFollowerServer
{
	public override void SetParent (Transform p)
	{
		base.SetParent (p);
		m_Transform.localRotation = Quaternion.identity;
	}

	protected override void LateUpdate ()
	{
		base.LateUpdate ();

		if (m_ParentTransform != null)
		{
			m_Transform.localRotation = m_ParentTransform.localRotation;
		}
	}
}
