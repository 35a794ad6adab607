/*
 * Grows the object from zero to its original scale over min(0.3, m_LifeTime/2) seconds, then
 * destroys it at m_LifeTime. A lifetime of 0.4 gives a 0.2 s grow.
 */
using UnityEngine;

public class WarningFalling : VisualAnimation {
	public float m_LifeTime;

	Vector3  m_Scale;
	float	m_ShowTime;
	float	m_CurTime;

	protected override void Start ()
	{
        base.Start();

		// The authored scale is read before zeroing it, so it becomes the target size.
		m_Scale = transform.localScale;
        m_Transform.localScale = Vector3.zero;
		
		m_ShowTime = Mathf.Min(0.3f, m_LifeTime / 2);
	}

	void Update()
	{
		m_CurTime += Time.deltaTime;

		float k = Mathf.Min(1, m_CurTime / m_ShowTime);
		transform.localScale = m_Scale * k;
		
		if (m_CurTime >= m_LifeTime)
			Destroy(gameObject);
	}	
}
