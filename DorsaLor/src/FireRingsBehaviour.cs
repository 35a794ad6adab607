using UnityEngine;

/// <summary>
/// Spins the fire rings around their owner and fades them out over the last second of their time.
/// </summary>
public class FireRingsBehaviour : MonoBehaviour
{
	public float m_RotationSpeed = 180f;

	public Transform m_Rings;

	private float m_TimeLeft;

	private const float c_FadeTime = 1f;

	private Vector3 m_InitialScale = Vector3.one;

	private void Awake()
	{
		if (m_Rings == null)
		{
			m_Rings = transform;
		}
		m_InitialScale = m_Rings.localScale;
	}

	public void StartRings(float duration)
	{
		m_TimeLeft = duration;
		m_Rings.localScale = m_InitialScale;
	}

	private void Update()
	{
		if (m_TimeLeft <= 0f)
		{
			return;
		}
		m_TimeLeft -= Time.deltaTime;
		m_Rings.Rotate(Vector3.up, m_RotationSpeed * Time.deltaTime, Space.Self);
		if (m_TimeLeft < c_FadeTime)
		{
			m_Rings.localScale = m_InitialScale * Mathf.Max(m_TimeLeft / c_FadeTime, 0f);
		}
	}
}
