/// <summary>
/// Self-buff spell that builds a BuffIncMaxHP from the configured percentage and duration each time
/// the parent changes. The same values fill the tooltip placeholder and the UI duration.
/// </summary>
public class SpellWarriorLastStand : SpellApplyBuffOnParent
{
	private int m_HPIncrease;

	public SpellWarriorLastStand(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		// Passed to BuffIncMaxHP as a percentage, so 30 means 30 percent of maximum hit points.
		m_HPIncrease = ElementBase.GetValueForKey("hitpoints", json, baseJson).AsInt;
		m_Duration = ElementBase.GetValueForKey("duration", json, baseJson).AsFloat;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_Buff = new BuffIncMaxHP(m_HPIncrease, m_Duration);
		m_Buff.m_ParentSpell = this;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = base.InsertParamsInLocalization(loc, player);
		return loc.Replace("[hitpoints]", ElementBase.RoundFloat(m_HPIncrease).ToString());
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}
}
