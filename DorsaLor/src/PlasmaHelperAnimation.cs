/*
 * ChangeLocation glides the helper to a new spot at 6 units per second. PrepareToDestroy turns it
 * to a direction and flies it forward for 0.3 s (1.8 units), then Destroy stops its particles and
 * removes it one second later. Both motions run in the same Update.
 */
using UnityEngine;

public class PlasmaHelperAnimation : VisualAnimation
{
	private const float DelayForDestruction = 1.0f;
	private const float FlyTime = 0.3f;
	private const float FlySpeed = 6;

	private bool m_Destroying;
	private float m_TimeLeft;

	public Vector3 m_InitLocation;
	Vector3 m_Newlocation;

	bool m_ChangingLocation;

	public void PrepareToDestroy(Vector3 forward)
	{
		m_Destroying = true;
		m_TimeLeft = FlyTime;
		m_Transform.forward = forward;
	}

	public void Destroy()
	{
		var particles = GetComponentsInChildren<ParticleSystem> ();
		foreach (var part in particles)
		{
			part.Stop ();
		}

		// The delay gives the stopped particles time to fade.
		Destroy (gameObject, DelayForDestruction);
	}

	public void ChangeLocation(Vector3 newPos)
	{
		m_ChangingLocation = true;
		// m_InitLocation doubles as the travel target.
		m_InitLocation = newPos;
	}

	private void Update()
	{
		if (m_Destroying)
		{
			m_TimeLeft -= Time.deltaTime;

			if (m_TimeLeft <= 0)
			{
				Destroy ();
			}
			else
			{
				m_Transform.position = m_Transform.position + m_Transform.forward * FlySpeed * Time.deltaTime;
			}
		}

		if (m_ChangingLocation)
		{
			Vector3 betweenVec = m_InitLocation - m_Transform.position;
			float magnitude = betweenVec.magnitude;

			float factor = FlySpeed * Time.deltaTime;
			// Snaps when this frame's step would reach or pass the target, so it never overshoots.
			if (factor >= magnitude)
			{
				m_Transform.position = m_InitLocation;
				m_ChangingLocation = false;
			}
			else
			{
				m_Transform.position = m_Transform.position + betweenVec * factor / magnitude;
			}
		}
	}
}
