/*
 * Supplies the fire ball's prefabs to SpellBallBase. The flying ball comes from
 * GetAppropriatePrefabInfoBall with a normal and an enemy variant. The explosions are chosen by
 * whether the caster is this side's enemy and use the caster's spell skin. All three constructors
 * pass straight to the base.
 */
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// The fire hero's ball: flies straight, ends on the first enemy and explodes.
/// </summary>
public class SpellFireBall : SpellBallBase
{
	public SpellFireBall(int damage, float cooldown, float powerScale, float velocity, float size)
		: base(damage, cooldown, powerScale, velocity, size)
	{
	}

	public SpellFireBall(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	public SpellFireBall(JSONClass json, JSONClass baseJson, GameObject prefab)
		: base(json, baseJson, prefab)
	{
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject GetPrefab()
	{
		return GetAppropriatePrefabInfoBall(PrefabSpellsCommon.FireBall, PrefabSpellsCommon.FireBallEnemy);
	}

	protected override GameObject GetExplosionPrefab()
	{
		// The enemy variant is picked when IsMyEnemy holds for the caster; the directed explosion
		// below follows the same rule.
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.FireBallHitMobEnemy : PrefabSpellsCommon.FireBallHitMob, m_Parent.GetSkinForSpells(), true);
	}

	protected override GameObject GetExplosionDirectedPrefab()
	{
		return PrefabManager.GetInstantiatedPrefab(GetGameManager().IsMyEnemy(m_Parent) ? PrefabSpellsCommon.FireBallHitMobDirectedEnemy : PrefabSpellsCommon.FireBallHitMobDirected, m_Parent.GetSkinForSpells(), true);
	}
}
