/*
 * Grows a wall along its forward axis at 20 units per second until it reaches m_Size, then removes
 * this component.
 */
using UnityEngine;

public class FireWallAppearanceAnimation : VisualAnimation
{
	private AreaSpellBase m_Scaler;
	private float m_IncSizeSpeed;
	public float m_Size;
	private float m_CurrentSize;
	private Vector3 m_CenterPos;
	private const float Speed = 0.25f;

	protected override void Start()
	{
		base.Start ();

		m_Scaler = GetComponent<AreaSpellBase>();

		m_IncSizeSpeed = 20f;
	
		m_CenterPos = m_Transform.position;

		ApplySize();
	}

	void ApplySize()
	{
		// The pivot shifts from m_Size/2 ahead of the start point back to it; for m_Size 10 and
		// current size 4 it sits 3 units ahead.
		m_Transform.position = m_CenterPos + (m_Size - m_CurrentSize)/2 * m_Transform.forward;

		m_Transform.localScale = new Vector3(1, 1, m_CurrentSize/5);

		if (m_Scaler != null)
		{
			m_Scaler.ChangeSize(new Vector3(1, 1, m_CurrentSize));
		}
	}

	void Update()
	{
		m_CurrentSize += Time.deltaTime * m_IncSizeSpeed;
		if (m_CurrentSize >= m_Size)
		{
			m_CurrentSize = m_Size;
			Destroy(this);
		}
		ApplySize();
	}
}
