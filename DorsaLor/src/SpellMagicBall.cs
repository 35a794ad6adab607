/*
 * A ball spell that uses the MagicBall prefab for both ball choices and MagicBallExplosion for
 * both explosion kinds. LaunchBall raises the start point above the caster against gravity and
 * aims from there at the touch point.
 */
using System;
using SimpleJSONExt;
using UnityEngine;

public class SpellMagicBall : SpellBallBase
{
	private float m_Radius;

	/// <summary>
	/// Passes true as the last base argument.
	/// </summary>
	public SpellMagicBall(int damage, float cooldown, float powerScale, float velocity, float size)
		: base(damage, cooldown, powerScale, velocity, size, true)
	{
	}

	public SpellMagicBall(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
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
		Vector3 gravityForPosition = -GetPhysicsManager().GetGravityForPosition(playerPosition);
		// The start is 1.5 * 2 = 3 units up. With the caster at (0,0,0) and up (0,1,0), the start
		// is (0,3,0); a touch at (4,3,0) gives direction (1,0,0).
		Vector3 location = playerPosition + gravityForPosition * 1.5f * 2f;
		Vector3 vector = touchPoint - location;
		vector.Normalize();
		return LaunchSpellBall(creationTime, location, vector, gravityForPosition, GetPrefab());
	}
}
