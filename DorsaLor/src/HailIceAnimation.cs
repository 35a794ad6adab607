/*
 * Fades an ice object's _ScaleAlpha in over 0.4 s with a sine ease, holds it, and fades it out
 * when DestroyIceWithAnimation is called. PrepareForReuse restarts the fade-in for reuse, and
 * ChangeAlphaForFriend lowers the target alpha to 0.45.
 */
using UnityEngine;

public class HailIceAnimation : VisualAnimation 
{
	enum AnimType
	{
		Appear,
		Waiting,
		Dissapear
	}

	AnimType m_AnimType;
	const float AppearTime = 0.4f;
	float m_Time;
	float m_DefaultAlpha;
	Material m_SharedMaterial;

	protected override void Awake ()
	{
		base.Awake ();

		m_SharedMaterial = GetComponent<Renderer> ().material;
		m_DefaultAlpha = 1;

		PrepareForReuse ();
	}

	public void PrepareForReuse ()
	{
		m_AnimType = AnimType.Appear;
		m_SharedMaterial.SetFloat ("_ScaleAlpha", 0);
		m_Time = 0;
	}

	public void DestroyIceWithAnimation ()
	{
		m_AnimType = AnimType.Dissapear;
	}

	void Update()
	{
		if (m_AnimType == AnimType.Appear)
		{
			m_Time += Time.deltaTime;
			float alpha;
			if (m_Time >= AppearTime)
			{
				alpha = m_DefaultAlpha;
				m_AnimType = AnimType.Waiting;
				m_Time = 0;
			}
			else
			{
				// At 0.2 s this is sin(π/4), about 0.71 of the default alpha.
				alpha = Mathf.Sin (Mathf.PI / 2 * (m_Time / AppearTime)) * m_DefaultAlpha;
			}

			m_SharedMaterial.SetFloat ("_ScaleAlpha", alpha);
		}
		else if (m_AnimType == AnimType.Dissapear)
		{
			m_Time += Time.deltaTime;
			float alpha;
			if (m_Time >= AppearTime)
			{
				alpha = 0;
				m_AnimType = AnimType.Waiting;
			}
			else
			{
				// Starts from m_Time as Appear left it, which is 0 after a completed fade-in.
				alpha = (1 - Mathf.Sin (Mathf.PI / 2 * (m_Time / AppearTime))) * m_DefaultAlpha;
			}

			m_SharedMaterial.SetFloat ("_ScaleAlpha", alpha);
		}
	}

	public void ChangeAlphaForFriend(bool friendly)
	{
		// Takes effect on the next fade; an alpha already being held is not reapplied.
		m_DefaultAlpha = friendly ? 0.45f : 1;
	}
}
