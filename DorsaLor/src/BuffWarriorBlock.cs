/// <summary>
/// Passive buff that, on a successful random roll, cuts incoming damage from ISpellFocus spells to
/// zero and returns flag 8. Damage coming from buffs is never blocked.
/// </summary>
public class BuffWarriorBlock : BuffAddHP
{
	private const float BaseValue = 1f;

	private float m_Chance;

	private float m_CurrentChance;

	public BuffWarriorBlock(float percentage)
		: base(float.MaxValue, 0)
	{
		m_Passive = true;
		m_Chance = percentage;
		m_CurrentChance = 1f + m_Chance;
		m_IcoType = PrefabUnsorted.IcoWarriorBlock;
	}

	public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
	{
		// m_CurrentChance is passed by reference, so any change the roll makes carries over to the
		// next hit.
		if (!(spell is BuffBase) && spell is ISpellFocus && SunnyRandom.TryToDropRandom(m_Chance, ref m_CurrentChance, 1f))
		{
			damageValue = 0;
			return 8;
		}
		return 0;
	}
}
