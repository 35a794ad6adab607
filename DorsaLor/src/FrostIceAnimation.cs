/*
 * Fades an ice mesh in over 0.4 seconds after Awake or PrepareForReuse, then holds it until
 * DestroyIceWithAnimation fades it out over the same time. It does this by writing the _Appearance
 * value of the renderer's per-instance material copy each frame, so other objects sharing the
 * material are not affected.
 */
using UnityEngine;

public class FrostIceAnimation : VisualAnimation
{
	private enum AnimType
	{
		Appear,
		Waiting,
		Dissapear
	}

	private AnimType m_AnimType;

	private const float AppearTime = 0.4f;

	private float m_Time;

	private float m_DefaultAlpha;

	private Material m_SharedMaterial;

	protected override void Awake()
	{
		base.Awake();
		m_SharedMaterial = base.GetComponent<Renderer>().material;
		m_DefaultAlpha = 1f;
		PrepareForReuse();
	}

	public void ChangeAlphaForFriend(bool friendly)
	{
		m_SharedMaterial.SetFloat("_Alpha", friendly ? 0.45000002f : 1f);
	}

	public void DestroyIceWithAnimation()
	{
		m_AnimType = AnimType.Dissapear;
	}

	public void PrepareForReuse()
	{
		m_AnimType = AnimType.Appear;
		m_SharedMaterial.SetFloat("_Appearance", 1f);
		m_Time = 0f;
	}

	private void Update()
	{
		if (m_AnimType == AnimType.Appear)
		{
			m_Time += Time.deltaTime;
			float value;
			if (m_Time >= AppearTime)
			{
				value = 0f;
				m_AnimType = AnimType.Waiting;
				m_Time = 0f;
			}
			else
			{
				// This is the second quarter of a sine, so _Appearance falls from 1 toward 0; at
				// 0.2 s it is sin(3π/4) ≈ 0.71.
				value = Mathf.Sin(Mathf.PI / 2f * (1f + m_Time / AppearTime)) * m_DefaultAlpha;
			}
			m_SharedMaterial.SetFloat("_Appearance", value);
		}
		else if (m_AnimType == AnimType.Dissapear)
		{
			m_Time += Time.deltaTime;
			float value2;
			if (m_Time >= 0.4f)
			{
				value2 = m_DefaultAlpha;
				m_AnimType = AnimType.Waiting;
			}
			else
			{
				// This mirrors the appear curve, so _Appearance rises from 0 toward
				// m_DefaultAlpha; at 0.2 s it is about 0.29.
				value2 = (1f - Mathf.Sin(Mathf.PI / 2f * (1f + m_Time / 0.4f))) * m_DefaultAlpha;
			}
			m_SharedMaterial.SetFloat("_Appearance", value2);
		}
	}
}
