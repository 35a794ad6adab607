using UnityEngine;

/// <summary>
/// A ripple on water around a body: it widens and fades out from m_InitialAlpha over c_LifeTime,
/// then removes itself.
/// </summary>
public class RippleAnimation : MonoBehaviour
{
	public float m_InitialAlpha = 1f;

	private const float c_LifeTime = 1f;

	private const float c_Growth = 1f;

	private Transform m_Transform;

	private Renderer m_Renderer;

	private Vector3 m_InitialScale;

	private float m_Time;

	private void Start()
	{
		m_Transform = transform;
		m_Renderer = GetComponentInChildren<Renderer>();
		m_InitialScale = m_Transform.localScale;
		SetAlpha(m_InitialAlpha);
	}

	private void Update()
	{
		m_Time += Time.deltaTime;
		float part = Mathf.Clamp01(m_Time / c_LifeTime);
		m_Transform.localScale = m_InitialScale * (1f + c_Growth * part);
		SetAlpha(m_InitialAlpha * (1f - part));
		if (part >= 1f)
		{
			Destroy(gameObject);
		}
	}

	private void SetAlpha(float alpha)
	{
		if (m_Renderer != null && m_Renderer.material != null)
		{
			Color color = m_Renderer.material.color;
			color.a = alpha;
			m_Renderer.material.color = color;
		}
	}
}
