/*
 * An area spell that puts an explode debuff on each enemy it hits, then runs the base enemy
 * effect. When the server confirms the cast, it spawns two effect prefabs at the caster's
 * position. The decision-making side then runs an area hit on buildings around the caster and
 * kills the caster. If base creation fails, only an attack prefab is shown and the cast reports
 * failure.
 */
using SimpleJSONExt;
using UnityEngine;

public class SpellExplosion : SpellArea
{
	private DebuffBase m_Debuff;

	public SpellExplosion(int damage, float cooldown, float powerScale = 0f)
		: base(damage, cooldown, powerScale)
	{
	}

	public SpellExplosion(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		// The debuff is fetched again on every parent change and pointed back at this spell, so
		// the buff knows which spell and caster it came from.
		m_Debuff = CommonParameters.GetExplodeDebuff();
		m_Debuff.m_ParentSpell = this;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		target.AddBuff(m_Debuff);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	/// <summary>
	/// The point argument is not read; every effect and the building hit are centred on the
	/// caster's own local position.
	/// </summary>
	protected virtual void DamageAtPoint(Vector3 p)
	{
		PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.ExplosionTrace, m_Parent.GetLocalPosition(), m_Parent.m_Transform.localRotation, null);
		PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Goblin_Explosion, m_Parent.GetLocalPosition(), m_Parent.m_Transform.localRotation, null);
		GameManager gameManager = GetGameManager();
		// Only the side responsible for decisions applies building damage and kills the caster, so
		// these happen once and not on every client.
		if (gameManager.IsResponsibleForDecisions())
		{
			SpellCastArea.CastSpellAreaAtPointOnlyBuildings(this, m_Parent.GetLocalPosition(), m_Radius, 2);
			m_Parent.ObjectWasKilled(null);
		}
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			// On a refused cast the attack prefab plays at the caster, and false tells the caller
			// that nothing else happened.
			PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Goblin_Attack, m_Parent.GetLocalPosition(), m_Parent.m_Transform.localRotation, null);
			return false;
		}
		DamageAtPoint(secondPoint);
		return true;
	}
}
