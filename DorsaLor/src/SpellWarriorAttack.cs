/// <summary>
/// Warrior melee auto-attack that adds sound and hit effects around the base melee behaviour. Both
/// server creation paths, target-based and point-based, play the attack sound on the caster before
/// delegating. On each enemy hit, a friend or enemy variant of the hit effect spawns 1.5 units
/// along the target's up axis, and then the base applies damage.
/// </summary>
public class SpellWarriorAttack : SpellMeleeAttack
{
	public SpellWarriorAttack(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_IcoType = PrefabUnsorted.IcoWarriorAttack;
	}

	public override bool CreateSpellFromServer(ushort creationTime, UnityEngine.Vector3 firstPoint, BaseObject target)
	{
		GetInstantiatedPrefab(PrefabSpellsCommon.WarriorAutoAttackSound, m_Parent.m_Transform);
		return base.CreateSpellFromServer(creationTime, firstPoint, target);
	}

	public override bool CreateSpellFromServer(ushort creationTime, UnityEngine.Vector3 firstPoint, UnityEngine.Vector3 secondPoint)
	{
		GetInstantiatedPrefab(PrefabSpellsCommon.WarriorAutoAttackSound, m_Parent.m_Transform);
		return base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		GetAppropriatePrefab(PrefabSpellsCommon.WarriorHitEffect, PrefabSpellsCommon.WarriorHitEffectEnemy, target.GetLocalPosition() + target.m_Transform.up * 1.5f, target.m_Transform.localRotation);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}
}
