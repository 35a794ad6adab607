/*
 * Waits m_Delay seconds, then sinks the object along its own down direction for 0.6 s at a speed
 * ramping as 5·m_Time. It then resets its timers and returns the object to PrefabsBuffer, so one
 * cycle lasts m_Delay + 0.6 s. Start reparents it under the game manager's spells container.
 */
using UnityEngine;
using SimpleJSONExt;

public class IceDisappearUnderGround : VisualAnimation
{
	const float Speed = 5;

	public float m_Delay = 1;

	float m_Time;

	protected override void Start ()
	{
		base.Start ();
		m_Transform.parent = GameManager.GetGameManager ().m_Spells;

		m_CurTimeLeft = m_Delay;
	}

	float m_CurTimeLeft;

	protected virtual void Update ()
	{
		m_CurTimeLeft -= Time.deltaTime;

		if (m_CurTimeLeft <= 0)
		{
			if (m_CurTimeLeft <= -0.6f)
			{
				m_CurTimeLeft = m_Delay;
				m_Time = 0;
				PrefabsBuffer.LetPrefabGo (gameObject);
			}
			else
			{
				m_Time += Time.deltaTime;
				m_Transform.position = m_Transform.position - Speed * Time.deltaTime * (Mathf.Min (m_Time, 1)) * m_Transform.up;
			}
		}
	}
}
