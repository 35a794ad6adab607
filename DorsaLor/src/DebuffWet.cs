/*
 * Stacking percentage resistance reduction with a wet visual above the target. It tracks how many
 * stacks are applied so stack changes adjust only the difference and removal restores the full
 * amount. Fire reaching a wet target evaporates the wet and is blocked. Electricity deals its
 * damage through the wet, ends it, and is blocked too. A new wet is checked against IInterfereWet
 * buffs on the target and never lands on allies.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebuffWet : DebuffBase, IInterfereBurn, IInterfereElectric
{
	float m_ResistanceDec;
	public const float BuffDecreaseTime = 2.0f;
	int m_ResistanceDecreaseValue;
	GameObject m_Obj;
	/// <summary>
	/// Number of stacks whose resistance reduction is currently applied to the target.
	/// </summary>
	int m_AlreadyUsedStacks = 1;

	public DebuffWet (float duration, float resistanceDec, int stacks)
	{
		SetDuration (duration);
		m_ResistanceDec = resistanceDec;
		m_MaxStacksCount = (short)stacks;
		m_IcoType = PrefabUnsorted.IcoWaterBall;
	}

	public override void AddBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff (buffList);
		// Resets the count because this application subtracts exactly one stack's percentage.
		m_AlreadyUsedStacks = 1;
		m_Target.AddBuffCharacteristicPercentage (CharacteristicType.Resistance, -m_ResistanceDec);
	}

	public override void RemoveBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff (buffList);
		// Gives back every applied stack. For example, 3 stacks × 0.1 restores 0.3.
		m_Target.AddBuffCharacteristicPercentage (CharacteristicType.Resistance, m_AlreadyUsedStacks * m_ResistanceDec);
	}

	public override void UpdateBuffIfNecessary (BuffBase spell)
	{
		base.UpdateBuffIfNecessary (spell);
		if (m_AlreadyUsedStacks != m_StacksCount)
		{
			// Applies only the change in stacks. For example, going from 1 to 3 at 0.1 subtracts
			// another 0.2. Fewer stacks make the delta positive.
			m_Target.AddBuffCharacteristicPercentage (CharacteristicType.Resistance, -(m_StacksCount - m_AlreadyUsedStacks) * m_ResistanceDec);
			m_AlreadyUsedStacks = m_StacksCount;
		}
	}

	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();
		// Effect uses the caster's spell skin.
		m_Obj = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.WetEffect,
			m_Parent.GetSkinForSpells (), true);
		Transform tr = m_Obj.transform;
		tr.parent = m_Target.m_Transform;
		// Placed at the target's debuff height, directly above its origin, with no extra rotation.
		tr.localPosition = new Vector3 (0f, m_Target.GetDebuffsHeight (), 0f);
		tr.localRotation = Quaternion.identity;
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		if (m_Obj != null)
		{
			PrefabsBuffer.LetPrefabGo (m_Obj);
			m_Obj = null;
		}
	}

	// interface implementation
	public BuffInterfereResult BuffInterfere (bool friend, DebuffBurn debuff)
	{
		// Fire reaching a wet target ends the wet with vapour and is itself not applied.
		StopBuffWithVape ();
		return BuffInterfereResult.DontApply;
	}

	public BuffInterfereResult BuffInterfere (bool friend, DebuffElectric debuff)
	{
		// Electric damage is dealt through the wet, which then ends; the electric debuff itself is
		// not added.
		debuff.MakeDamageToTarget (m_Target);
		StopBuff ();
		return BuffInterfereResult.DontApply;
	}

	public override BuffBase ApplyDebuffEffect (BaseObject target)
	{
		var buffs = target.GetMobBuffs ();
		int buffsCount = buffs.Count;

		bool sameSide = GetGameManager ().IsMyFriend (m_Parent, target);
		bool interfereResult = true;
		// Wet is refused when any IInterfereWet buff objects, such as a burn that evaporates.
		// Those handlers run before the ally check, so they can act even when nothing is applied.
		for (int i = 0; i < buffsCount; i++)
		{
			IInterfereWet interfereCandidate = buffs [i] as IInterfereWet;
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
		// Shown as a whole percentage. For example, 0.25 becomes "25".
		int val = (int)(m_ResistanceDec * 100);
		loc = loc.Replace ("[effectvalue]", val.ToString ());
		loc = base.InsertParamsInLocalization (loc, player);
		return loc;
	}
}
