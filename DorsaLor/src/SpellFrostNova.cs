/*
 * Each parent change builds one freeze debuff from m_Duration, and a cast always aims at the
 * caster's own position. Once the server confirms it, a frost prefab is shown at the caster, but
 * only where that point is visible. Only the deciding side searches m_Radius for enemies; each one
 * found takes the base damage and then gets the shared freeze.
 */
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A burst of frost around the caster: enemies within m_Radius take the damage and freeze for
/// m_Duration.
/// </summary>
public class SpellFrostNova : SpellArea, IDurationSpell
{
	private float m_Duration;

	private DebuffFreeze m_Freeze;

	public SpellFrostNova(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_Freeze = new DebuffFreeze(m_Duration);
		m_Freeze.m_ParentSpell = this;
	}

	public override void CastSpell(BaseObject target, DorsaLor.Mobs.Welrora.Sensor.Intellect intellect)
	{
		// The target and intellect are ignored. Both points sent are the caster's position, since
		// the nova is centred on the caster.
		m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), m_Parent.GetLocalPosition());
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		Vector3 center = m_Parent.GetLocalPosition();
		if (GetGameManager().IsPointVisible(center))
		{
			GameObject nova = GetInstantiatedPrefab(PrefabSpellsCommon.FrostNova);
			if (nova != null)
			{
				Transform novaTransform = nova.transform;
				novaTransform.parent = GetGameManager().m_Spells;
				novaTransform.localPosition = center;
				// Points the effect against local gravity, so it lies on the ground whichever way
				// gravity pulls.
				novaTransform.up = -GetPhysicsManager().GetGravityForPosition(center);
				novaTransform.localScale = Vector3.one * m_Radius;
			}
		}
		if (GetGameManager().IsResponsibleForDecisions())
		{
			SpellCastArea.CastSpellAreaAtPoint(this, center, m_Radius, SpellCastArea.EnemyFlag);
		}
		return true;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// Damage is applied first and the freeze after it, whatever damage value comes back.
		int damage = base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
		target.AddBuff(m_Freeze);
		return damage;
	}

	public void AddDuration(float duration)
	{
		m_Duration += duration;
		if (m_Freeze != null)
		{
			m_Freeze.SetDuration(m_Duration);
		}
	}

	public float GetDuration()
	{
		return m_Duration;
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = base.InsertParamsInLocalization(loc, player);
		loc = loc.Replace("[duration]", m_Duration.ToString());
		return loc;
	}
}
