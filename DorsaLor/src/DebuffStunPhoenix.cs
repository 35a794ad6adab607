/*
 * Casting stun without an icon that also cuts incoming damage by a fraction and, on each tick,
 * calls the target's stun-removal and silence-removal setters.
 */
using UnityEngine;

public class DebuffStunPhoenix : BuffCastingStun
{
	float m_DamageDecrease;

	public DebuffStunPhoenix (float damageDec, float duration) : base (duration)
	{
		m_DamageDecrease = damageDec;
		m_ShowIcon = false;
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);
		m_Target.SetStunDebuffsRemove ();
		m_Target.SetSilenceDebuffsRemove ();
	}

	public override byte ChangeDamageValue (ElementBase spell, ref int damageValue, byte flag)
	{
		// For example, 200 damage with a 0.25 decrease becomes 150. The int cast truncates any
		// fraction.
		damageValue = (int)(damageValue * (1f - m_DamageDecrease));
		return 4;
	}
}
