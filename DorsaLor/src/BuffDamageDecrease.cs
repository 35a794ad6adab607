/*
 * Cuts incoming damage by a fraction and can reflect part of each hit that wasn't already
 * reflected back to the attacker. For player targets it also adds armor and resistance bonuses
 * while the buff is in place.
 */
using UnityEngine;

public class BuffDamageDecrease : BuffBase
{
	private float m_DamageDecrease;
	public int m_AdditionalArmor;
	public int m_AdditionalResistance;
	float m_ReflectValue;

	public BuffDamageDecrease(float duration, float damageDecrease)
	{
		SetDuration(duration);
		m_DamageDecrease = damageDecrease;
	}

	public override void AddBuff(System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff(buffList);
		GamePlayer player = m_Target as GamePlayer;
		if (player != null)
		{
			// RemoveBuff subtracts these same fields, so they must not change while the buff is
			// applied, or the player's characteristics drift.
			if (m_AdditionalArmor != 0)
			{
				player.AddBuffCharacteristic(CharacteristicType.Armor, m_AdditionalArmor);
			}
			if (m_AdditionalResistance != 0)
			{
				player.AddBuffCharacteristic(CharacteristicType.Resistance, m_AdditionalResistance);
			}
		}
	}

	public override void RemoveBuff(System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff(buffList);
		GamePlayer player = m_Target as GamePlayer;
		if (player != null)
		{
			if (m_AdditionalArmor != 0)
			{
				player.AddBuffCharacteristic(CharacteristicType.Armor, -m_AdditionalArmor);
			}
			if (m_AdditionalResistance != 0)
			{
				player.AddBuffCharacteristic(CharacteristicType.Resistance, -m_AdditionalResistance);
			}
		}

		
	}

	public void SetReflectDamage(float value)
	{
		m_ReflectValue = value;
	}

	public override byte ChangeDamageValue(ElementBase spell, ref int damageValue, byte flag)
	{
		if (m_ReflectValue > 0 && !ElementBase.IsDamageReflected(flag))
		{
			// The reflected share comes from the damage before the cut; the REFLECTED flag stops
			// it from bouncing back again.
			ApplyEffectOnTargetEnemy(spell.m_Parent, (byte)ElementBase.Flag.REFLECTED, (ushort)((float)damageValue * m_ReflectValue));
		}
		if (m_DamageDecrease > 0)
		{
			// With 100 damage and m_DamageDecrease 0.3: 100 * 0.7 + 0.2 = 70.2, which truncates to
			// 70; the +0.2 lifts values like 69.9999 to 70.
			damageValue = (int)(damageValue * (1f - m_DamageDecrease) + 0.2f);
		}
		return 0;
	}
}
