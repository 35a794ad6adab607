/*
 * A buff-on-caster spell that gives its caster an underground speed buff, built from the
 * configured duration and the "effectvalue" speed. AI casts aim at the target's position, and the
 * UI shows the configured duration.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellUndergroundWalk : SpellApplyBuffOnParent {

	private float m_SpeedValue;

	public SpellUndergroundWalk(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson) {
		m_SpeedValue = GetValueForKey("effectvalue", json, baseJson).AsFloat;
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

		// A new buff is made on every parent change.
		m_Buff = new BuffIncSpeedUnderground(m_Duration, m_SpeedValue);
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
}
