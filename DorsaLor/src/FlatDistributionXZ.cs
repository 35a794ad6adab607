using UnityEngine;

/// <summary>
/// A flat wave: widens along X (and along Z up to its set depth) by c_Velocity × c_Scale per
/// second, keeping its height.
/// </summary>
public class FlatDistributionXZ : Distribution
{
	private float m_ScaleZ = -1f;

	/// <summary>
	/// The wave's depth stays at scaleZ instead of growing.
	/// </summary>
	public void SetScaleZ(float scaleZ)
	{
		m_ScaleZ = scaleZ;
	}

	protected void Update()
	{
		float growth = c_Velocity * c_Scale * Time.deltaTime;
		Vector3 localScale = m_Transform.localScale;
		localScale.x += growth;
		localScale.z = (m_ScaleZ > 0f) ? m_ScaleZ : (localScale.z + growth);
		m_Transform.localScale = localScale;
	}
}
