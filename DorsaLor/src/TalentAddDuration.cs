/*
 * Talent that lengthens spells implementing IDurationSpell by m_Duration and fills [spell] and
 * [duration] in its description.
 */
using SimpleJSONExt;

public class TalentAddDuration : TalentSpellUpgrade
{
    public TalentAddDuration(JSONNode json)
        : base(json)
	{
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
            IDurationSpell spellDur = spell as IDurationSpell;

            // A spell without a duration keeps its placeholders and logs an error, both here and
            // in UpgradeSpell.
            if (spellDur != null)
            {
                loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));
                loc = loc.Replace("[duration]", m_Duration.ToString());
            }
            else
            {
                UnityEngine.Debug.LogError("spell " + m_SpellType + " is not IDurationSpell !!!");
            }
        }

        return loc;
	}

    public override void UpgradeSpell(ElementBase spell)
    {
        IDurationSpell spellDuration = spell as IDurationSpell;
        if (spellDuration != null)
        {
            // Passes the bonus to the spell's own AddDuration; any other spell type is only
            // logged.
            spellDuration.AddDuration(m_Duration);
        }
        else
        {
            UnityEngine.Debug.LogError("spell " + m_SpellType + " is not IDurationSpell !!!");
        }
    }
}
