using UnityEngine;

// For magic wall symbol to make it rotate
public class MagicWallRotation : VisualAnimation {
	public float m_Speed = 10.0f;
	public float m_YSpeed = 10.0f;
	public float m_YAmplitude = 30.0f;
	
	private void	Update()
	{
		// Real time keeps the symbol moving when the time scale is zero. The z tilt swings within
		// plus or minus m_YAmplitude degrees.
		float time		= Time.realtimeSinceStartup;
		m_Transform.localEulerAngles	= new Vector3(0.0f, m_Speed * time, m_YAmplitude * Mathf.Sin(time * m_YSpeed));
	}
}
