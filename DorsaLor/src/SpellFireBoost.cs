/*
 * Reads effectvalue from the spell's JSON. Each time the parent changes, it builds a fresh speed
 * buff from the current duration and that value, and ties the buff to this spell. AddDuration
 * lengthens the stored duration and any buff already built.
 */
using SimpleJSONExt;

/// <summary>
/// The fire hero runs faster by effectvalue for duration.
/// </summary>
public class SpellFireBoost : SpellApplyBuffOnParent, IDurationSpell
{
	private float m_EffectValue;

	public SpellFireBoost(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_EffectValue = GetValueForKey("effectvalue", json, baseJson).AsFloat;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_Buff = new BuffIncSpeedFireBoost(m_Duration, m_EffectValue);
		m_Buff.m_ParentSpell = this;
	}

	public void AddDuration(float duration)
	{
		m_Duration += duration;
		if (m_Buff != null)
		{
			m_Buff.SetDuration(m_Duration);
		}
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = base.InsertParamsInLocalization(loc, player);
		// The base class fills its own placeholders first, then the value goes in through
		// RoundFloatPercentage.
		loc = loc.Replace("[effectvalue]", RoundFloatPercentage(m_EffectValue).ToString());
		return loc;
	}
}
