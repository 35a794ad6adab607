/*
 * A parabolic ball that adds its debuff to each enemy it hits before the base damage runs, and
 * keeps a duration read from data that can be extended.
 */
using UnityEngine;

public class SpellParabolicMoveWithDebuff : SpellParabolicBall, IDurationSpell
{
	protected float m_Duration;
	protected DebuffBase m_Debuff;

	public SpellParabolicMoveWithDebuff(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		target.AddBuff(m_Debuff);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	public void AddDuration(float duration)
	{
		// Durations accumulate: a duration of 3 followed by AddDuration(2) gives 5.
		m_Duration += duration;
	}

	public float GetDuration()
	{
		return m_Duration;
	}
}
