/*
 * Spawns m_Prefab at this object's pose when it is destroyed; clearing the field on quit stops
 * application shutdown from spawning it.
 */
using UnityEngine;

public class LeaveTraceOnFallAnimation : VisualAnimation
{
	public GameObject m_Prefab;

	private void OnApplicationQuit()
	{
		m_Prefab = null;
	}

	private void OnDestroy()
	{
		if (m_Prefab != null)
		{
			Instantiate (m_Prefab, m_Transform.position, m_Transform.rotation);
		}
	}
}
