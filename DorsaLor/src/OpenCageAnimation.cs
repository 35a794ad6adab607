/*
 * StartAnimation swings the door's local Euler angles from closed to opened over m_AnimationTime;
 * with the defaults it is at 45 degrees after 0.65 s.
 */
using UnityEngine;

public class OpenCageAnimation : VisualAnimation
{
	public Vector3 m_ClosedState = Vector3.zero;
	public Vector3 m_OpenedState = Vector3.up * 90;
	public float m_AnimationTime = 1.3f;
	public Transform m_Door;

	bool m_Animate;
	float m_Time;

	public void StartAnimation()
	{
		m_Animate = true;
	}

	private void Update()
	{
		if (m_Animate)
		{
			m_Time += Time.deltaTime;
			m_Door.localEulerAngles = Vector3.Lerp (m_ClosedState, m_OpenedState, m_Time / m_AnimationTime);

			if (m_Time >= m_AnimationTime)
			{
				m_Animate = false;
			}
		}
	}
}
