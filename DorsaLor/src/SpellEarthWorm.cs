/*
 * A buff-on-caster spell whose worm buff is built from the spell itself, with jump count, jump
 * timing and speed read from config. It reports the total duration of all jumps to the UI and
 * fills [count] for its own type.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellEarthWorm : SpellApplyBuffOnParent {

	public float m_SpeedValue;
	public int m_JumpsCount;
	public float m_JumpDuration;
	public float m_JumpDelay;
	public float m_JumpFirstDelay;

	public SpellEarthWorm(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson) {
		m_SpeedValue = GetValueForKey("effectvalue", json, baseJson).AsFloat;
		m_JumpFirstDelay = GetValueForKey("first", json, baseJson).AsFloat;
		// The configured duration is taken as the length of one jump before m_Duration is
		// overwritten with the total.
		m_JumpDuration = m_Duration;
		m_JumpDelay = GetValueForKey("period", json, baseJson).AsFloat;
		m_JumpsCount = GetValueForKey("count", json, baseJson).AsInt;

		// Total = first delay + (period + jump) × count, e.g. 1 + (0.5 + 2) × 3 = 8.5 seconds.
		m_Duration = m_JumpFirstDelay + (m_JumpDelay + m_JumpDuration) * m_JumpsCount;
		m_DamageType = DamageType.Physic;
	}

	public override void CastSpell(BaseObject target, Intellect intellect)
	{
		m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), target.GetLocalPosition());
	}

	protected override void PlayAnimationForAttack(Vector3 lookAtPoint)
	{
		(m_Parent as GameMobBase).m_MobAnimation.PlaySpellAnimation(this, 0);
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		// BuffWorm is constructed from this spell rather than from separate values.
		m_Buff = new BuffWorm(this);
		m_Buff.m_ParentSpell = this;
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Neutral;
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		if (m_ParentId == SpellType.EarthWorm)
		{
			loc = loc.Replace("[count]", m_JumpsCount.ToString());
		}
		return base.InsertParamsInLocalization(loc, player);
	}
}
