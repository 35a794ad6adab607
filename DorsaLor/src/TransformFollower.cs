/*
 * Keeps this object at a fixed world offset from another transform in LateUpdate, optionally
 * copying that transform's rotation.
 */
using UnityEngine;

public class TransformFollower : VisualAnimation {
	Transform	m_ParentTransform;
	Vector3		m_Delta;
	bool		m_CopyOrientation;
	
	public void SetParent(Transform p, bool copyOrientation = false)
	{
		m_ParentTransform = p;
		// The offset is measured once, at the moment SetParent is called.
		m_Delta = m_Transform.position - m_ParentTransform.position;
		m_CopyOrientation = copyOrientation;
	}
	
	void LateUpdate()
	{
		if (m_ParentTransform != null)
		{
			m_Transform.position =  m_ParentTransform.position + m_Delta;
			
			if (m_CopyOrientation)
			{
				m_Transform.rotation = m_ParentTransform.rotation;
			}
		}
	}
}
