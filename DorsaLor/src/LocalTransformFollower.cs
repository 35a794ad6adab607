/*
 * SetParent makes this object a sibling of the target, and LateUpdate copies the target's local
 * position so both share one space. Once the target is null, the object returns itself to
 * PrefabsBuffer. ApplyPosition's result tells overrides whether a target exists.
 */
using UnityEngine;

public class LocalTransformFollower : VisualAnimation
{
	protected Transform m_ParentTransform;

	public virtual void SetParent(Transform p)
	{
		m_ParentTransform = p;
		m_Transform.SetParent (p.parent);
		m_Transform.localRotation = Quaternion.identity;
	}

	protected virtual bool ApplyPosition()
	{
		if (m_ParentTransform != null)
		{
			m_Transform.localPosition = m_ParentTransform.localPosition;
			return true;
		}
		else
		{
			PrefabsBuffer.LetPrefabGo (gameObject);
		}

		return false;
	}

	protected virtual void LateUpdate()
	{
		ApplyPosition ();
	}
}
