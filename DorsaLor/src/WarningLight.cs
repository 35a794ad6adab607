/*
 * PlayAnimation blinks m_Light for m_Count periods of m_Period seconds, with the light on for the
 * first half of each period.
 */
using UnityEngine;

public class WarningLight : ObjectsAnimationBase {
	public float m_Period = 1;
	public float m_Count = 3;
	public GameObject  m_Light;
	
	float	m_StartTime;
	bool	m_IsAnimating;

	public void PlayAnimation()
	{
		m_IsAnimating = true;
		m_StartTime = Time.realtimeSinceStartup;
	}
	
	void Update () {
		if ( m_IsAnimating )
		{
			float time = Time.realtimeSinceStartup - m_StartTime;
			int count = (int)(time / m_Period);
			
			if (count >= m_Count)
			{
				m_IsAnimating = false;
			}
			else
			{
				time -= m_Period * count;
				// With period 1 and 2.3 s elapsed, count is 2 and the remainder 0.3 is below 0.5,
				// so the light is on.
				m_Light.SetActive(time < m_Period / 2);
			}
		}
	}
}
