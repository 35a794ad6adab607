/*
 * Keeps a shield turned toward the camera around its own up axis and, after DestroyWithAnimation,
 * plays an optional sound and returns the parent object to PrefabsBuffer once m_DestroyTime has
 * passed.
 */
using UnityEngine;

public class BillboardShield : VisualAnimation
{
	protected bool m_Destroying = false;
	float m_TimeLeft = 0.0f;
	public float m_DestroyTime = .5f;

	protected virtual void OnEnable ()
	{
		m_Destroying = false;
	}

	protected virtual void Update ()
	{
		if( m_Destroying ) {
			m_TimeLeft -= Time.deltaTime;
			if( m_TimeLeft <= 0 ){
				m_Destroying = false;
				PrefabsBuffer.LetPrefabGo(transform.parent.gameObject);
				return;
			}
		}
		Vector3 cameraPos = CameraTracker.m_CameraTrm.position;
		Vector3 toCamera = m_Transform.position - cameraPos;
		float dot = Vector3.Dot(toCamera, m_Transform.up);
		// Removing the up component keeps the shield upright, so it only turns around its up axis.
		toCamera -= dot*m_Transform.up;
		toCamera.Normalize();
		m_Transform.LookAt(m_Transform.position + toCamera, m_Transform.up);
	}

	public virtual void DestroyWithAnimation()
	{
		m_Destroying = true;
		m_TimeLeft = m_DestroyTime;
		AudioSource source = GetComponent<AudioSource>();
		if(source != null)
		{
			source.Play();
		}
	}
}
