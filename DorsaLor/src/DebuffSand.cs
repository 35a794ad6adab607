/*
 * Stacking percentage reduction of armor, tracked by how many stacks are already applied. Only
 * stack-count changes adjust the stat, and removal gives back the full tracked amount. A new
 * application can be blocked by IInterfereSand buffs on the target, and never lands on allies.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebuffSand : DebuffBase
{
	const float BuffDecreaseTime = 2.0f;

	float m_ArmorDec;
	int m_ResistanceDecreaseValue;
	/// <summary>
	/// Number of stacks whose armor reduction is currently applied to the target.
	/// </summary>
	int m_AlreadyUsedStacks = 1;

	public DebuffSand (float duration, float armorDec, int stacks)
	{
		SetDuration (duration);
		m_ArmorDec = armorDec;
		m_MaxStacksCount = (short)stacks;
		m_IcoType = PrefabUnsorted.IcoEarthBalls;
	}

	public override void AddBuff (List<BuffBase> buffList)
	{
		base.AddBuff (buffList);
		// Resets the count because this application subtracts exactly one stack's percentage.
		m_AlreadyUsedStacks = 1;
		m_Target.AddBuffCharacteristicPercentage (CharacteristicType.Armor, -m_ArmorDec);
	}

	public override void RemoveBuff (List<BuffBase> buffList)
	{
		base.RemoveBuff (buffList);
		// Gives back every applied stack. For example, 4 stacks × 0.1 restores 0.4.
		m_Target.AddBuffCharacteristicPercentage (CharacteristicType.Armor, m_AlreadyUsedStacks * m_ArmorDec);
	}

	public override void UpdateBuffIfNecessary (BuffBase spell)
	{
		base.UpdateBuffIfNecessary (spell);
		if (m_AlreadyUsedStacks != m_StacksCount)
		{
			// Applies only the change in stacks. For example, going from 1 to 4 stacks at 0.1
			// subtracts another 0.3. A drop in stacks makes the delta positive and gives armor
			// back.
			m_Target.AddBuffCharacteristicPercentage (CharacteristicType.Armor, -(m_StacksCount - m_AlreadyUsedStacks) * m_ArmorDec);
			m_AlreadyUsedStacks = m_StacksCount;
		}
	}

	public override BuffBase ApplyDebuffEffect (BaseObject target)
	{
		var buffs = target.GetMobBuffs ();
		int buffsCount = buffs.Count;

		bool sameSide = GetGameManager ().IsMyFriend (m_Parent, target);
		bool interfereResult = true;
		// Sand is refused when any IInterfereSand buff answers other than ApplyBuff, or when the
		// target is on the caster's side.
		for (int i = 0; i < buffsCount; i++)
		{
			IInterfereSand interfereCandidate = buffs [i] as IInterfereSand;
			if (interfereCandidate != null &&
				interfereCandidate.BuffInterfere (sameSide, this) != BuffInterfereResult.ApplyBuff)
			{
				interfereResult = false;
				break;
			}
		}

		return (interfereResult && !sameSide) ? base.ApplyDebuffEffect (target) : null;
	}

	public override string InsertParamsInLocalization (string loc, GamePlayer player)
	{
		int val = (int)(m_ArmorDec * 100);
		loc = loc.Replace ("[effectvalue]", val.ToString ());
		loc = base.InsertParamsInLocalization (loc, player);
		return loc;
	}
}
