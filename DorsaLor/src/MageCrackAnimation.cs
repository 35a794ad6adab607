/*
 * Plays a crack effect as a cutoff-driven state machine. The line reveals over
 * YellowLineAnimationTime, then the earth, if present, reveals over 0.3 s, idles 5 s and dissolves
 * over 1 s. Without earth the object simply waits 1 s. Both paths end by returning the object to
 * PrefabsBuffer, and OnEnable resets materials and state for reuse. With defaults the earth path
 * lasts 0.2+0.3+5+1 = 6.5 s.
 */
using UnityEngine;

public class MageCrackAnimation : VisualAnimation 
{
	public GameObject m_Line;
	public GameObject m_Earth;

	public const float DefaultLineAnimationTime = 0.2f;
	public float YellowLineAnimationTime = DefaultLineAnimationTime;
	
	public const float EarthAppearAnimationTime = 0.3f;
	public const float IdleTime = 5.0f;
	public const float EarthDissappearAnimationTime = 1.0f;

	/// <summary>
	/// Lowest cutoff reached, about 0.078; reveals run from 1 down to this.
	/// </summary>
	const float MinCutOff = 20f / 255f;

	enum AnimState
	{
		YellowLineAppear,
		EarthAppear,
		Idle,
		EarthDissapear,
		IceIdle
	}

	Material m_LineMat;
	Material m_EarthMat;

	AnimState m_AnimState;
	float m_Time;

	protected override void Awake ()
	{
		base.Awake ();

		m_LineMat = m_Line.GetComponent<MeshRenderer> ().material;

		if (m_Earth != null)
		{
			m_EarthMat = m_Earth.GetComponent<MeshRenderer> ().material;	
		}
	}

	/// <summary>
	/// A cutoff of 1 hides both meshes, and the earth stays inactive until the line finishes.
	/// </summary>
	private void OnEnable()
	{
		m_Line.SetActive (true);
		m_LineMat.SetFloat (PrefabManager.Cutoff, 1);

		if (m_Earth != null)
		{
			m_Earth.SetActive (false);
			m_EarthMat.SetFloat (PrefabManager.Cutoff, 1);
		}

		m_Time = 0;
		m_AnimState = AnimState.YellowLineAppear;
	}

	void Update()
	{
		switch (m_AnimState)
		{
		case AnimState.YellowLineAppear:
			m_Time += UnnyNet.m_LastDeltaTime;
			if (m_Time >= YellowLineAnimationTime)
			{
				m_LineMat.SetFloat (PrefabManager.Cutoff, MinCutOff);

				m_Time = 0;

				if (m_Earth != null)
				{
					m_AnimState = AnimState.EarthAppear;
					m_Earth.SetActive (true);
				}
				else
				{
					m_AnimState = AnimState.IceIdle;
				}
			}
			else
			{
				// With 0.2 s, at 0.1 s the cutoff is 1 - 0.5·0.922, about 0.54.
				m_LineMat.SetFloat (PrefabManager.Cutoff, 1 - (m_Time / YellowLineAnimationTime) * (1 - MinCutOff));
			}
			break;

		case AnimState.EarthAppear:
			m_Time += UnnyNet.m_LastDeltaTime;
			if (m_Time >= EarthAppearAnimationTime)
			{
				m_EarthMat.SetFloat (PrefabManager.Cutoff, MinCutOff);
				m_Time = 0;

				m_AnimState = AnimState.Idle;
				m_Line.SetActive (false);
			}
			else
			{
				m_EarthMat.SetFloat (PrefabManager.Cutoff, 1 - (m_Time / EarthAppearAnimationTime) * (1 - MinCutOff));
			}
			break;

		case AnimState.Idle:
			m_Time += UnnyNet.m_LastDeltaTime;
			// Idle is only entered when m_Earth exists.
			if (m_Time >= IdleTime && m_Earth != null)
			{
				m_Time = 0;
				m_AnimState = AnimState.EarthDissapear;
			}
			break;

		case AnimState.EarthDissapear:
			m_Time += UnnyNet.m_LastDeltaTime;
			if (m_Time >= EarthDissappearAnimationTime)
			{
				// Restores the hidden cutoff before pooling; the state stays here until OnEnable
				// resets it.
				m_EarthMat.SetFloat (PrefabManager.Cutoff, 1);
				PrefabsBuffer.LetPrefabGo (gameObject);
			}
			else
			{
				m_EarthMat.SetFloat (PrefabManager.Cutoff, MinCutOff + (m_Time / EarthDissappearAnimationTime) * (1 - MinCutOff));
			}
			break;

		case AnimState.IceIdle:
			m_Time += UnnyNet.m_LastDeltaTime;
			if (m_Time >= 1)
			{
				PrefabsBuffer.LetPrefabGo (gameObject);
			}
			break;
		}
	}
}
