using UnityEngine;

/// <summary>
/// Pooled objects keep their animator state when switched off; this starts the animator afresh
/// each time the object is enabled again.
/// </summary>
public class AnimatorResetter : MonoBehaviour
{
	protected Animator m_Animator;

	protected virtual void Awake()
	{
		m_Animator = GetComponent<Animator>();
	}

	protected virtual void OnEnable()
	{
		if (m_Animator != null)
		{
			m_Animator.Rebind();
		}
	}
}
