using UnityEngine;

public class BuffReturningToTheShip : BuffTeleport {
	public BuffReturningToTheShip (float duration) : base(duration) {
	}
	
	/// <summary>
	/// Picks a random respawn point for the parent on every call.
	/// </summary>
	protected override Vector3 GetTeleportPoint ()
	{
		return GetGameManager().m_ArenaManager.GetRandomRespawnPoint (m_Parent);
	}
}
