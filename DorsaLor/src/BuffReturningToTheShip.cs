using UnityEngine;

public class BuffReturningToTheShip : BuffTeleport {
	public BuffReturningToTheShip (float duration) : base(duration) {
	}
	
	private Vector3 m_TeleportPoint;
	private bool m_HasTeleportPoint;
	
	/// <summary>
	/// Picks a random respawn point for the parent once and returns it on every call.
	/// </summary>
	protected override Vector3 GetTeleportPoint ()
	{
		if (!m_HasTeleportPoint) {
			m_TeleportPoint = GetGameManager().m_ArenaManager.GetRandomRespawnPoint (m_Parent);
			m_HasTeleportPoint = true;
		}
		return m_TeleportPoint;
	}
}
