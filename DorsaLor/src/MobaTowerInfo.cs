using UnityEngine;

/// <summary>
/// Stores info about Moba towers (main objects to animate - need to be disabled in case of tower destroying).
/// </summary>
public class MobaTowerInfo : VisualAnimation
{
	/// <summary>
	/// The shoot point.
	/// </summary>
	public Transform m_ShootPoint;
	/// <summary>
	/// Main object (active in case of tower being alive).
	/// </summary>
	public GameObject m_MainObject;
	/// <summary>
	/// Destroy object (active in case of tower being destroyed).
	/// </summary>
	public GameObject m_DestroyObject;

	/// <summary>
	/// Disabling restores the intact model, so the tower shows intact when next enabled.
	/// </summary>
	private void OnDisable()
	{
		if(m_MainObject != null)
		{
			m_MainObject.SetActive (true);
		}

		if(m_DestroyObject != null)
		{
			m_DestroyObject.SetActive (false);
		}
	}

	/// <summary>
	/// Destroys the tower (activates and disables respective objects).
	/// </summary>
	public void DestroyTower()
	{
		// Each object is switched only if assigned, so either may be left empty.
		if(m_MainObject != null)
		{
			m_MainObject.SetActive (false);
		}

		if(m_DestroyObject != null)
		{
			m_DestroyObject.SetActive (true);
		}
	}
}
