public class BuffDamage : BuffBase
{
	public float m_DamageIncrease;

	public BuffDamage(float duration, int damage)
	{
		m_DamageIncrease = damage;
		SetDuration(duration);
	}

	/// <summary>
	/// Adds m_DamageIncrease as a flat amount to every outgoing damage value.
	/// </summary>
	public override byte ChangeOutgoingDamageValue(ElementBase spell, ref int damageValue)
	{
		byte flag = base.ChangeOutgoingDamageValue(spell, ref damageValue);
		damageValue = (int)(damageValue + m_DamageIncrease);
		return flag;
	}
}
