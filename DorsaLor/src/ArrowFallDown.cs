/*
 * StartFalling stores the current rotation and arms Update, which tilts the arrow about its local
 * x axis in step with elapsed time until it reaches c_FallAngle; disabling the object cancels a
 * fall in progress.
 */
using UnityEngine;

/// <summary>
/// An arrow that missed: it tips over and drops to the ground in c_FallTime.
/// </summary>
public class ArrowFallDown : MonoBehaviour
{
	private const float c_FallTime = 0.3f;

	private const float c_FallAngle = 60f;

	private Transform m_Transform;

	private float m_Time;

	private bool m_Falling;

	private Quaternion m_StartRotation;

	private void Awake()
	{
		m_Transform = transform;
	}

	public void StartFalling()
	{
		m_Time = 0f;
		m_Falling = true;
		m_StartRotation = m_Transform.localRotation;
	}

	private void OnDisable()
	{
		m_Falling = false;
	}

	private void Update()
	{
		if (!m_Falling)
		{
			return;
		}
		m_Time += Time.deltaTime;
		// Clamped share of the fall: after 0.15 s part is 0.5, so the arrow leans 30 degrees; part
		// never passes 1, so the tilt stops at exactly 60.
		float part = Mathf.Clamp01(m_Time / c_FallTime);
		m_Transform.localRotation = m_StartRotation * Quaternion.Euler(c_FallAngle * part, 0f, 0f);
		if (part >= 1f)
		{
			m_Falling = false;
		}
	}
}
