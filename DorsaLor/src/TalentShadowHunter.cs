/*
 * Defines a passive talent that builds a BuffShadowHunter from its period and writes that period
 * into the tooltip's duration placeholder.
 */
using SimpleJSONExt;

public class TalentShadowHunter : TalentPassiveBuff
{
    public TalentShadowHunter(JSONNode json) : base(json)
    {
        m_Buff = new BuffShadowHunter(m_Period);
    }

    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace(BasePropertyStrings.DURATIONPATTERN, m_Period.ToString());
        return base.InsertParamsInLocalization(loc, player);
    }
}
