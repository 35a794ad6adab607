/*
 * Plain MonoBehaviour follower: it becomes a sibling of the target and copies the target's local
 * position each LateUpdate. It does nothing while there is no target.
 */
using UnityEngine;

public class LocalTransformFollowerServer : MonoBehaviour 
{
	protected Transform m_ParentTransform;
	protected Transform m_Transform;

	private void Awake()
	{
		m_Transform = transform;
	}

	public virtual void SetParent(Transform p)
	{
		m_ParentTransform = p;
		m_Transform.SetParent (p.parent);
	}

	protected virtual void LateUpdate()
	{
		if (m_ParentTransform != null)
		{
			m_Transform.localPosition = m_ParentTransform.localPosition;
		}
	}
}
