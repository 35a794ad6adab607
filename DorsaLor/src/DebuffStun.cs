/*
 * Full stun. Applying it cancels the target's spells and freezes it, each tick keeps it stunned,
 * and removal unfreezes it. The UI is told about the stun duration when it attaches and whenever
 * it is refreshed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebuffStun : DebuffBase
{
	public DebuffStun (float duration)
	{
		SetDuration (duration);
		m_BuffType = BuffType.DebuffStun;
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);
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
		// Cancels current spells before freezing.
		m_Target.StopSpells ();
		m_Target.FreezeObjectBecauseOfStun ();
	}

	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();

		GUIEventManager.OnObjEffectClbk (m_Target, FENNOVO.EffectStatusInfo.EffectType.Stun, GetDuration ());
	}

	public override void UpdateBuffIfNecessary (BuffBase spell)
	{
		base.UpdateBuffIfNecessary (spell);
		// Re-sends the duration so the on-screen stun timer matches a refreshed stun.
		GUIEventManager.OnObjEffectClbk (m_Target, FENNOVO.EffectStatusInfo.EffectType.Stun, GetDuration ());
	}
}
