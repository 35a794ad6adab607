using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parent and updater of the debris of destroyed buildings (GameManager.m_Debris). Each piece
/// removes itself through RemoveDebris once it has gone.
/// </summary>
public class AllDebris : MonoBehaviour
{
	[HideInInspector]
	public Transform m_Transform;

	List<AutoDissapearForDebris> m_Debris = new List<AutoDissapearForDebris>();

	void Awake()
	{
		m_Transform = transform;
	}

	public void AddDebris(AutoDissapearForDebris debris)
	{
		debris.m_AllDebris = this;
		if (!m_Debris.Contains(debris))
			m_Debris.Add(debris);
	}

	public void RemoveDebris(AutoDissapearForDebris debris)
	{
		m_Debris.Remove(debris);
	}

	/// <summary>
	/// Every piece goes back to the buffer at once.
	/// </summary>
	public void RemoveAllDebris()
	{
		for (int i = m_Debris.Count - 1; i >= 0; i--)
		{
			if (i < m_Debris.Count)
				m_Debris[i].PrepareForReuse();
		}
		m_Debris.Clear();
	}

	/// <summary>
	/// Walks backwards, since a piece that goes removes itself from the list.
	/// </summary>
	void Update()
	{
		float deltaTime = Time.deltaTime;
		for (int i = m_Debris.Count - 1; i >= 0; i--)
		{
			if (i < m_Debris.Count)
				m_Debris[i].UpdateDebris(deltaTime);
		}
	}
}
