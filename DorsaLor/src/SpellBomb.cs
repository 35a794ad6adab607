/*
 * A physical-damage area spell. After the base damage at each point, it spawns an explosion trace
 * and an explosion prefab there, turned to match the local ground.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellBomb : SpellAttackMobsInArea
{
	public SpellBomb(int damage, float cooldown, float powerScale)
		: base(damage, cooldown, powerScale)
	{
		m_DamageType = DamageType.Physic;
	}

	public SpellBomb(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_DamageType = DamageType.Physic;
	}

	protected override void DamageAtPoint(Vector3 my, Vector3 p)
	{
		base.DamageAtPoint(my, p);
		Quaternion rot = default(Quaternion);
		// Up is the reverse of gravity at the hit point. The facing comes from the caster-to-point
		// vector p - my, projected against that up vector.
		Vector3 vector = -GetPhysicsManager().GetGravityForPosition(p);
		Vector3 position = PhysicsManager.GetLookVectorProjection(p - my, vector);
		rot.SetLookRotation(position, vector);
		PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ExplosionTrace, p, rot);
		PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Goblin_Explosion, p, rot);
	}
}
