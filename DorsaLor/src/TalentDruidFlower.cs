/*
 * A passive talent whose buff spawns flowers using the talent's period, duration, hit points,
 * radius and time. Its description fills [effectvalue] from m_EffectValue and [hitpoints] from
 * m_Condition as rounded percentages before the base substitutions run.
 */
using SimpleJSONExt;

public class TalentDruidFlower : TalentPassiveBuff
{
	public TalentDruidFlower(JSONNode json) : base(json)
	{
		m_Buff = new BuffFlowerSpawn(m_Period, m_Duration, m_HitPoints, m_Radius, m_Time);
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
		loc = loc.Replace("[effectvalue]", (ElementBase.RoundFloatPercentage(m_EffectValue)).ToString());
		loc = loc.Replace("[hitpoints]", (ElementBase.RoundFloatPercentage(m_Condition)).ToString());
		return base.InsertParamsInLocalization(loc, player);
	}
}
