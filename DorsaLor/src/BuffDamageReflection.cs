/// <summary>
/// Sends a fraction of each incoming hit that wasn't already reflected back to the attacker with
/// flag 16, leaving damageValue unchanged.
/// </summary>
public class BuffDamageReflection : BuffBase
{
	float m_ReflectValue;

	public BuffDamageReflection(float reflectValue)
	{
		m_ReflectValue = reflectValue;
	}

	public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
	{
		if (m_ReflectValue > 0 && !IsDamageReflected(flag))
		{
			ApplyEffectOnTarget(spell.m_Parent, 16, (ushort)((float)damageValue * m_ReflectValue));
		}
		return 0;
	}
}
