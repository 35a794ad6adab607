/*
 * Talent that adds m_Damage to any spell and fills the [spell] and [damage] placeholders in its
 * description.
 */
using SimpleJSONExt;

public class TalentAddDamage : TalentSpellUpgrade
{
    public TalentAddDamage(JSONNode json)
        : base(json)
    {
	}

	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
        ElementBase spell = player.GetSpellByType(m_SpellType);
        if (spell == null)
        {
            spell = SpellManager.GetSpell(m_SpellType);
        }

        // Placeholders are replaced only when the spell is found, either for the player or
        // globally.
        if (spell != null)
        {
            loc = loc.Replace("[spell]", LocalizationManager.GetSpellLocalization(m_SpellType));
            loc = loc.Replace("[damage]", m_Damage.ToString());
        }

        return loc;
	}

    public override void UpgradeSpell(ElementBase spell)
    {
        spell.AddDamage(m_Damage);
    }
}
