/*
 * Talent that adds m_Count extra uses to a SpellSomersault and fills the [spell] and [amount]
 * placeholders in its description.
 */
using SimpleJSONExt;

public class TalentAddCount : TalentSpellUpgrade
{
	public TalentAddCount(TalentBase parent, JSONNode json)
		: base(json)
	{
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
        // Prefers the player's own spell and falls back to the global definition. If neither
        // exists, the text is returned untouched.
        ElementBase spell = player.GetSpellByType(m_SpellType);
        if (spell == null)
        {
            spell = SpellManager.GetSpell(m_SpellType);
        }

        if (spell != null)
        {
            loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));
            loc = loc.Replace("[amount]", m_Count.ToString());
        }

		return loc;
	}

    public override void UpgradeSpell(ElementBase spell)
    {
        SpellSomersault spellSomersault = spell as SpellSomersault;
        if (spellSomersault != null)
        {
            spellSomersault.AddCount(m_Count);
        }
        else
        {
            // Any other spell type is logged and left unchanged.
            UnityEngine.Debug.LogError("spell " + m_SpellType + " is not SpellSomersault !!!");
        }
    }
}
