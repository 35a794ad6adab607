/*
 * Passive talent granting a block buff built from its effect value, which the localization shows
 * as a rounded percentage before the base fills the rest.
 */
using System;
using SimpleJSONExt;

public class TalentWarriorBlock : TalentPassiveBuff
{
	public TalentWarriorBlock( JSONNode json ) : base( json )
	{
		m_Buff = new BuffWarriorBlock( m_EffectValue );
	}

	public override string InsertParamsInLocalization( string loc, GamePlayer player )
	{
		loc = loc.Replace( "[effectvalue]", ElementBase.RoundFloatPercentage( m_EffectValue ).ToString() );
		return base.InsertParamsInLocalization( loc, player );
	}
}
