/*
 * Flat reduction of both armor and resistance that grows with stacks. It records how much has been
 * subtracted so that stack changes apply only the difference and removal restores exactly that
 * amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebuffReduceArmor : DebuffBase
{
	float m_Reduction;
	float m_ReducedAmount;

	public DebuffReduceArmor (float duration, float reduction, int stacks) : base (duration)
	{
		m_Reduction = reduction;
		m_MaxStacksCount = (short)stacks;
	}

	public override void AddBuff (List<BuffBase> buffList)
	{
		base.AddBuff (buffList);
		// Starts with one stack's worth, which is the amount RemoveBuff later gives back.
		m_ReducedAmount = m_Reduction;
		m_Target.AddBuffCharacteristic (CharacteristicType.Armor, -m_Reduction);
		m_Target.AddBuffCharacteristic (CharacteristicType.Resistance, -m_Reduction);
	}

	public override void RemoveBuff (List<BuffBase> buffList)
	{
		base.RemoveBuff (buffList);
		m_Target.AddBuffCharacteristic (CharacteristicType.Armor, m_ReducedAmount);
		m_Target.AddBuffCharacteristic (CharacteristicType.Resistance, m_ReducedAmount);
	}

	public override void UpdateBuffIfNecessary (BuffBase spell)
	{
		base.UpdateBuffIfNecessary (spell);
		// Target total is reduction × stacks. For example, going from 1 to 3 stacks at 5 gives 15,
		// so 10 more is subtracted. The 0.001 tolerance ignores float noise.
		float newAmount = m_Reduction * m_StacksCount;
		if (Mathf.Abs (newAmount - m_ReducedAmount) > 0.001f)
		{
			m_Target.AddBuffCharacteristic (CharacteristicType.Armor, -(newAmount - m_ReducedAmount));
			m_Target.AddBuffCharacteristic (CharacteristicType.Resistance, -(newAmount - m_ReducedAmount));
			m_ReducedAmount = newAmount;
		}
	}
}
