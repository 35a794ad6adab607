/*
 * Talent that adds both damage and healing. Damage goes to any spell, while the heal read from the
 * hitpoints key goes only to spells implementing IHealSpell.
 */
using SimpleJSONExt;

public class TalentAddDamageHeal : TalentAddDamage
{
    private int m_HealVal;

    public TalentAddDamageHeal(JSONNode json)
        : base(json)
	{
        m_HealVal = json["hitpoints"].AsInt;
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
        ElementBase spell = player.GetSpellByType(m_SpellType);
        if (spell == null)
        {
            spell = SpellManager.GetSpell(m_SpellType);
        }

        if (spell != null)
        {
            loc = loc.Replace("[damage]", m_Damage.ToString());
            loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));

            // For spells that cannot heal, [hitpoints] is left in the text.
            if (spell is IHealSpell)
            {
                loc = loc.Replace("[hitpoints]", m_HealVal.ToString());
            }
        }

        return loc;
	}

    public override void UpgradeSpell(ElementBase spell)
    {
        // Damage is added before the heal check, so a non-heal spell still gets its damage and
        // only the heal part is logged as missing.
        spell.AddDamage(m_Damage);

        IHealSpell healSpell = spell as IHealSpell;
        if (healSpell != null)
        {
            healSpell.AddHealVal(m_HealVal);
        }
        else
        {
            UnityEngine.Debug.LogError("spell " + m_SpellType + " is not IHealSpell !!!");
        }
    }
}
