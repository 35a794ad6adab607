/*
 * Stacking damage-over-time fire debuff with a fire visual attached to the target. It reacts with
 * wet, frost, ninja and blood debuffs: in each case the burn ends with a vapour effect and the
 * other debuff is not applied. A new burn is likewise checked against IInterfereBurn buffs already
 * on the target.
 */
using UnityEngine;

public class DebuffBurn : DebuffTakeDamage, IInterfereWet, IInterfereFrost, IInterfereNinjaEffect, IInterfereBlood
{
	public const float BuffDecreaseTime = 2.0f;

	AreaSpellBase m_SpellArea;

	public DebuffBurn (int damage, float duration, int stacks)
	{
		m_Damage = damage;
		SetDuration (duration);
		m_MaxStacksCount = (short)stacks;
		m_IcoType = PrefabUnsorted.IcoFireBall;
	}

	protected override void AttachAnimation ()
	{
		Vector3 newPoint = m_Target.m_Transform.position;

		// Picks the friendly or enemy fire prefab, placed at the target's position with its local
		// rotation.
		var spellTemp = GetAppropriatePrefab (PrefabSpellsCommon.FireDebuff,
			PrefabSpellsCommon.FireDebuffEnemy, newPoint, m_Target.m_Transform.localRotation);
		// Parenting the effect to the target makes it follow the target; registering it lets the
		// target track the object until it is removed in DetachAnimation.
		spellTemp.transform.parent = m_Target.m_Transform;
		m_SpellArea = spellTemp.GetComponent<AreaSpellBase> ();
		m_Target.NewObjectWasAttached (spellTemp);
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		if (m_SpellArea != null)
		{
			m_Target.RemoveAttachedObject (m_SpellArea.gameObject);
			m_SpellArea.PrepareToDestroy (SpellTrigger.DestroyType.Normal);
		}
	}

	public BuffInterfereResult BuffInterfere (bool friend, DebuffWet debuff)
	{
		StopBuffWithVape ();
		return BuffInterfereResult.DontApply;
	}

	public BuffInterfereResult BuffInterfere (bool friend, DebuffFrost debuff)
	{
		StopBuffWithVapeFrost ();
		// Against an enemy frost, the burn also melts the ice, which puts the frost's wet debuff
		// on the target.
		if (!friend)
		{
			debuff.MeltIce (m_Target);
		}
		return BuffInterfereResult.DontApply;
	}

	public BuffInterfereResult BuffInterfere (bool friend, DebuffNinjaEffect debuff)
	{
		StopBuffWithVape ();
		return BuffInterfereResult.DontApply;
	}

	public BuffInterfereResult BuffInterfere (bool friend, DebuffBlood debuff)
	{
		StopBuffWithVapeBlood ();
		return BuffInterfereResult.DontApply;
	}

	public override BuffBase ApplyDebuffEffect (BaseObject target)
	{
		var buffs = target.GetMobBuffs ();
		int buffsCount = buffs.Count;

		bool sameSide = GetGameManager ().IsMyFriend (m_Parent, target);
		bool interfereResult = true;
		// A burn is refused if any IInterfereBurn buff on the target answers other than ApplyBuff.
		// Those handlers may already have stopped their own buffs, even when the target turns out
		// to be an ally and nothing is applied.
		for (int i = 0; i < buffsCount; i++)
		{
			IInterfereBurn interfereCandidate = buffs [i] as IInterfereBurn;
			if (interfereCandidate != null &&
				interfereCandidate.BuffInterfere (sameSide, this) != BuffInterfereResult.ApplyBuff)
			{
				interfereResult = false;
				break;
			}
		}

		return (interfereResult && !sameSide) ? base.ApplyDebuffEffect (target) : null;
	}
}
