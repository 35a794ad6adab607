/*
 * Talent that raises the heal value of spells implementing IHealSpell, such as SpellWaterBomb, by
 * the hitpoints value from its JSON.
 */
using SimpleJSONExt;

public class TalentAddHeal : TalentSpellUpgrade
{
    private int m_HealVal;

    public TalentAddHeal(JSONNode json)
        : base(json)
	{
        m_HealVal = json["hitpoints"].AsInt;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
        ElementBase spell = player.GetSpellByType(m_SpellType);
        if (spell == null)
        {
            spell = SpellManager.GetSpell(m_SpellType); ;
        }

        if (spell != null)
        {
            // Placeholders are filled only for heal spells; any other spell keeps them and logs an
            // error.
            if (spell is IHealSpell)
            {
                loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));
                loc = loc.Replace("[hitpoints]", m_HealVal.ToString());
            }
            else
            {
                UnityEngine.Debug.LogError("spell " + m_SpellType + " is not IHealSpell !!!");
            }
        }

        return loc;
	}

    public override void UpgradeSpell(ElementBase spell)
    {
        IHealSpell healSpell = spell as IHealSpell;
        if (healSpell != null)
        {
            // For SpellWaterBomb this adds to m_HealVal, which then drives its heals, its
            // [hitpoints] text and its UI value.
            healSpell.AddHealVal(m_HealVal);
        }
        else
        {
            UnityEngine.Debug.LogError("spell " + m_SpellType + " is not IHealSpell !!!");
        }
    }
}
