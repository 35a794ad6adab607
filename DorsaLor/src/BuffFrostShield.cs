/// <summary>
/// Absorbs up to damage points of hits; each absorbed hit makes the shield's spell burst around its
/// owner (SpellFrostShield.Explode).
/// </summary>
public class BuffFrostShield : BuffAbsorbDamage
{
	public BuffFrostShield(float duration, int damage)
		: base(duration, damage)
	{
		m_IcoType = PrefabUnsorted.IcoFrostShield;
	}

	public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
	{
		int incoming = damageValue;
		byte result = base.ChangeDamageValue(spell, ref damageValue, flag);
		SpellFrostShield frostShield = m_ParentSpell as SpellFrostShield;
		// A burst's own hits are not answered with another burst.
		if (frostShield != null && spell != frostShield && incoming > damageValue)
		{
			frostShield.Explode(incoming - damageValue);
		}
		return result;
	}
}
