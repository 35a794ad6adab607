/*
 * Passive talent granting a regeneration buff built from its period and effect value. The
 * localization fills both, the effect value as a percentage, then defers to the base.
 */
using System;
using SimpleJSONExt;

public class TalentWarriorRegeneration : TalentPassiveBuff
{
	public TalentWarriorRegeneration( JSONNode json ) : base( json )
	{
		m_Buff = new BuffWarriorRegeneration( m_Period, m_EffectValue );
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = loc.Replace( "[period]", m_Period.ToString() );
		loc = loc.Replace( "[effectvalue]", ElementBase.RoundFloatPercentage( m_EffectValue ).ToString() );
		return base.InsertParamsInLocalization( loc, player );
	}
}
