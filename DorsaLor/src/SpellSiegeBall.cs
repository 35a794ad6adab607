/*
 * A magic ball that starts high above the caster and flies in a straight line toward the touch
 * point. The same explosion prefab is used for both plain and directed explosions.
 */
using UnityEngine;

public class SpellSiegeBall : SpellBallBase
{
	private float m_Radius;

	public SpellSiegeBall(int damage, float cooldown, float powerScale, float velocity, float size)
		: base(damage, cooldown, powerScale, velocity, size, true)
	{
	}

	public SpellSiegeBall(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		// Both prefab arguments are the same, so the same ball is used whichever variant is
		// picked.
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.MagicBall, PrefabSpellsCommon.MagicBall);
	}

	protected override GameObject GetExplosionPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.MagicBallExplosion, m_Parent.GetSkinForSpells(), true);
	}

	protected override GameObject GetExplosionDirectedPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.MagicBallExplosion, m_Parent.GetSkinForSpells(), true);
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchBall(ushort creationTime, Vector3 playerPosition, Vector3 touchPoint)
	{
		Vector3 up = -GetPhysicsManager().GetGravityForPosition(playerPosition);
		// The start is 3 times the negated gravity vector above the caster (1.5 * 2). Forward
		// points from that raised point to the target, so a target at the caster's height is
		// approached from above.
		Vector3 centerPoint = playerPosition + up * 1.5f * 2;

		Vector3 forward = touchPoint - centerPoint;
		forward.Normalize();

		return LaunchSpellBall(creationTime, centerPoint, forward, up, GetPrefab());
	}
}
