/*
 * Makes an object bob along its own up direction around the local position it had in Start. The
 * movement follows a sine of real time scaled by m_Speed with height m_Amlitude, so at speed 1 one
 * full bob takes about 6.3 seconds.
 */
using UnityEngine;

public class LevitationAnimation : VisualAnimation {

	private	Vector3 		m_InitPosition;

	public	float	        m_Amlitude = 0.5f;
	public	float	        m_Speed = 1f;

	//=====================================================================
	protected override void Start () {
		base.Start();

		m_InitPosition = m_Transform.localPosition;
	}

	//=====================================================================
	void Update() {

        // The offset uses the transform's current up vector, so turning the object also changes
        // the direction it bobs in.
        m_Transform.localPosition = m_InitPosition + m_Transform.up * Mathf.Sin(Time.realtimeSinceStartup * m_Speed) * m_Amlitude;
	}
}
