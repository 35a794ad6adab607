/*
 * Stacking lifesteal debuff whose heal goes to the caster rather than the target. It cancels
 * itself against burning: a burn found on the target vaporizes the blood effect, and a new burn
 * meets the same reaction here.
 */
using UnityEngine;

public class DebuffBlood : BuffAddHP, IInterfereBurn
{
	float m_EffectValue;
	public DebuffBlood (float duration, float percentage, int stacks) : base (duration, 0)
	{
		m_EffectValue = percentage;
		m_MaxStacksCount = (short)stacks;
		m_IcoType = PrefabUnsorted.IcoBloodLifeSteal;
	}

	/// <summary>
	/// A burn arriving on a target that carries this buff stops the blood effect and keeps the burn
	/// from being applied.
	/// </summary>
	public BuffInterfereResult BuffInterfere (bool friend, DebuffBurn debuff)
	{
		StopBuffWithVapeBlood ();
		return BuffInterfereResult.DontApply;
	}

	protected override int ApplyEffectOnTargetFriend (BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		// Heal is the caster's max HP times the percentage times the current stacks, unless the
		// server supplied a value. For example, 1000 HP × 0.02 × 3 stacks gives 60. The result is
		// cast to ushort, so it has to fit in 0–65535.
		int healValue = damageFromServer == 0 ? RoundFloat (m_Parent.MaxHitPoints * m_EffectValue * m_StacksCount) : damageFromServer;
		return base.ApplyEffectOnTargetFriend (m_Parent, flag, (ushort)healValue);
	}

	public override BuffBase ApplyDebuffEffect (BaseObject target)
	{
		// A target that is not a GameMobBase gets nothing; the as-cast yields null, which tests
		// false.
		if (!(target as GameMobBase))
		{
			return null;
		}

		var buffs = target.GetMobBuffs ();
		int buffsCount = buffs.Count;

		bool sameSide = GetGameManager ().IsMyFriend (m_Parent, target);
		bool interfereResult = true;
		// Every IInterfereBlood buff on the target is asked in order, and the first answer other
		// than ApplyBuff blocks this debuff. Handlers run even for allies, so their side effects
		// happen before the side check.
		for (int i = 0; i < buffsCount; i++)
		{
			IInterfereBlood interfereCandidate = buffs [i] as IInterfereBlood;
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
		loc = loc.Replace ("[effectvalue]", RoundFloatPercentage (m_EffectValue).ToString ());
		loc = loc.Replace ("[period]", m_Period.ToString ());
		return base.InsertParamsInLocalization (loc, player);
	}
}
