/*
 * Sinks an object into the ground: when enabled it waits m_StartDelay seconds, moves it against
 * its up direction for m_FallDuration seconds, then hands it to PrefabsBuffer.LetPrefabGo; up is
 * the reverse of the physics manager's gravity, or world up without one.
 */
using System.Collections;
using UnityEngine;

public class DisappearUnderGround : VisualAnimation
{
	public float m_StartDelay = 2f;
	public float m_FallStartSpeed = 1f;
	public float m_FallDuration = 2f;

	private float m_Time;

	Vector3 up;

	// Use this for initialization
	void OnEnable ()
	{
		m_Time = 0;
		StartCoroutine(FallUnder());
		GameManager gm = GameManager.GetGameManager();
		if (gm == null || gm.m_PhysicsManager == null)
		{
			up = Vector3.up;
		}
		else
		{
			up = -gm.m_PhysicsManager.GetGravityForPosition(m_Transform.localPosition);
		}
	}

	IEnumerator FallUnder()
	{
		yield return new WaitForSeconds(m_StartDelay);
		float t = m_FallDuration;
		while (t > 0)
		{
			t -= UnnyNet.m_LastDeltaTime;
			m_Time += UnnyNet.m_LastDeltaTime;
			// Speed ramps linearly over the first second; with m_FallStartSpeed 1, at m_Time 0.5
			// the object moves 0.5 units per second.
			m_Transform.localPosition -= up * (m_FallStartSpeed * UnnyNet.m_LastDeltaTime * Mathf.Min(m_Time, 1f));
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;
		}
		PrefabsBuffer.LetPrefabGo(gameObject);
	}
}
