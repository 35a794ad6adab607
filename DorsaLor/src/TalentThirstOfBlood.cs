/*
 * Passive talent whose buff is built from the condition, effect value, duration and radius set by
 * the base. Its description shows the effect value and condition as rounded percentages.
 */
using SimpleJSONExt;

public class TalentThirstOfBlood : TalentPassiveBuff
{
    public TalentThirstOfBlood(JSONNode json) : base(json)
    {
        m_Buff = new BuffThirstOfBlood(m_Condition, m_EffectValue, m_Duration, m_Radius);
    }

    #region Skin
    public override string InsertParamsInLocalization(string loc, GamePlayer player)
    {
        loc = loc.Replace("[effectvalue]", ElementBase.RoundFloatPercentage(m_EffectValue).ToString());
        loc = loc.Replace("[hitpoints]", ElementBase.RoundFloatPercentage(m_Condition).ToString());

        return base.InsertParamsInLocalization(loc, player);
    }
    #endregion

}
