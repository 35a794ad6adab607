/*
 * Stun that freezes the target for its whole duration and cannot be dispelled by enemies. AddBuff
 * freezes the target, each tick re-applies the stun, and RemoveBuff unfreezes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffCastingStun : BuffBase
{
	public BuffCastingStun (float duration)
	{
		SetDuration (duration);
		m_BuffType = BuffType.DebuffCastingStun;
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);
		// Called on every tick so the stun state is kept for the buff's whole life.
		m_Target.StunObject ();
	}

	public override void RemoveBuff (List<BuffBase> buffList)
	{
		base.RemoveBuff (buffList);
		m_Target.UnfreezeObjectBecauseOfStun ();
	}

	public override void AddBuff (List<BuffBase> buffList)
	{
		base.AddBuff (buffList);
		m_Target.FreezeObjectBecauseOfStun ();
	}

	public override bool CanBeDispelledFromEnemy ()
	{
		return false;
	}
}
