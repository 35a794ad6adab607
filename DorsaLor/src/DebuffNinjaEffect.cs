/*
 * Stacking poison that deals damage and slows, with a poison visual that follows 1.5 units above
 * the target. Fire reaching a target that carries it ends the poison and blocks the fire. A new
 * poison is checked against IInterfereNinja buffs already on the target.
 */
using UnityEngine;

public class DebuffNinjaEffect : DebuffTakeDamageAndSlowdown, IInterfereBurn
{
	GameObject m_MyGameObject;

	public DebuffNinjaEffect (float damage, float duration, float slowdownValue, int stacks) : base (damage, duration, slowdownValue)
	{
		m_MaxStacksCount = (short)stacks;
		m_IcoType = PrefabUnsorted.IcoNinjaAttackPoison;
	}

	protected override void AttachAnimation ()
	{
		Vector3 pointNew = m_Target.m_Transform.position;
		// Lifts the effect 1.5 units above the target's position.
		pointNew.y += 1.5f;
		m_MyGameObject = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.PoisonEffect,
			pointNew, Quaternion.identity, m_Parent.GetSkinForSpells ());
		// Position is tracked by the follower component rather than by Unity parenting.
		LocalTransformFollowerUp transScript = m_MyGameObject.GetComponent<LocalTransformFollowerUp> ();
		transScript.SetParent (m_Target.m_Transform);

		m_Target.NewObjectWasAttached (m_MyGameObject);
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		if (m_MyGameObject != null)
		{
			m_Target.RemoveAttachedObject (m_MyGameObject);
			PrefabsBuffer.LetPrefabGo (m_MyGameObject);
			m_MyGameObject = null;
		}
	}

	public BuffInterfereResult BuffInterfere (bool friend, DebuffBurn debuff)
	{
		// Ends through the frost-style vapour stop, and the incoming burn is not applied.
		StopBuffWithVapeFrost ();
		return BuffInterfereResult.DontApply;
	}

	public override BuffBase ApplyDebuffEffect (BaseObject target)
	{
		var buffs = target.GetMobBuffs ();
		int buffsCount = buffs.Count;

		bool sameSide = GetGameManager ().IsMyFriend (m_Parent, target);
		bool interfereResult = true;
		// Poison is refused when any IInterfereNinja buff objects. Those handlers run even when
		// the target is an ally and the debuff would not be applied anyway.
		for (int i = 0; i < buffsCount; i++)
		{
			IInterfereNinja interfereCandidate = buffs [i] as IInterfereNinja;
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
