using UnityEngine;

/// <summary>
/// Scrolls the texture of its renderer's material (the construction effect on buildings).
/// </summary>
public class UVTextureAnimator : MonoBehaviour
{
	public Vector2 m_Speed = new Vector2(0f, 0.5f);

	private Renderer m_Renderer;

	private Vector2 m_Offset;

	private void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
	}

	private void Update()
	{
		if (m_Renderer == null || m_Renderer.material == null)
		{
			return;
		}
		m_Offset += m_Speed * Time.deltaTime;
		m_Offset.x -= Mathf.Floor(m_Offset.x);
		m_Offset.y -= Mathf.Floor(m_Offset.y);
		m_Renderer.material.SetTextureOffset("_MainTex", m_Offset);
	}
}
