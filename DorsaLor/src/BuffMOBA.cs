/*
 * Passive stacking buff that lasts effectively forever. It takes the stack limit and per-stack
 * bonus from CommonParameters. Both damage hooks first let the base class adjust the value, then
 * scale it by the current stack count: outgoing damage goes up and incoming damage goes down.
 */
using UnityEngine;

public class BuffMOBA : BuffZeroPlayer {

	private float m_BonusDamagePerStack;

	public BuffMOBA () 
	{
		SetDuration (float.MaxValue);
		m_MaxStacksCount = (short)CommonParameters.GetMobaBuffStacksCount();
		m_BonusDamagePerStack = CommonParameters.GetMobaBuffBonus();
		
		m_Passive = true;
	}

	public override byte ChangeOutgoingDamageValue (ElementBase spell, ref int damageValue) 
	{
		byte flag = base.ChangeOutgoingDamageValue (spell, ref damageValue);

		damageValue = (int)(damageValue * (1f + m_StacksCount * m_BonusDamagePerStack) + 0.5f);

		return flag;
	}
	
	public override byte ChangeDamageValue (ElementBase spell, ref int damageValue, byte flag) 
	{
		flag = base.ChangeDamageValue (spell, ref damageValue, flag);

		float fullDefReductionPercents = m_StacksCount * m_BonusDamagePerStack;

		// The same bonus becomes a reduction that divides instead of subtracts. With 3 stacks at
		// 0.1, outgoing 100 becomes 130, and incoming 100 becomes 100 × (1 − 0.3/1.3) + 0.5,
		// truncated to 77.
		float w = fullDefReductionPercents / (1f + fullDefReductionPercents);

		damageValue = (int)(damageValue * (1f - w) + 0.5f);

		return flag;
	}
}
