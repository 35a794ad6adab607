using UnityEngine;

/// <summary>
/// A defense building's fireball: it leaves straight from the weapon spot toward the target.
/// </summary>
public class SpellFireBallTower : SpellFireBall
{
	private Vector3 m_LaunchPoint;

	public SpellFireBallTower(int damage, float cooldown, float powerScale, float velocity, float size, Vector3 launchPoint)
		: base(damage, cooldown, powerScale, velocity, size)
	{
		m_LaunchPoint = launchPoint;
	}

	/// <summary>
	/// playerPosition is the weapon spot; without one, the spot given at construction is used.
	/// </summary>
	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		Vector3 location = (playerPosition != Vector3.zero) ? playerPosition : m_LaunchPoint;
		Vector3 up = -GetPhysicsManager().GetGravityForPosition(location);
		Vector3 forward = (touchPoint - location).normalized;
		return LaunchSpellBall(creationTime, location, forward, up, GetPrefab());
	}
}
