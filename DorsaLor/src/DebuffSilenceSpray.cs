/*
 * Silence that also turns off gesture input while the local player is the caster, and turns it
 * back on when the silence ends.
 */
using UnityEngine;

public class DebuffSilenceSpray : BuffCastingSilence
{
	bool m_Deactivate;
	public DebuffSilenceSpray (float duration) : base (duration)
	{
		m_BuffType = BuffType.DebuffStunSpray;
	}

	public override void AddBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.AddBuff (buffList);
		// Checks the caster (m_Parent), not the target.
		if (GetGameManager ().m_MyPlayer == m_Parent)
		{
			// Remembers that this instance disabled gestures, so RemoveBuff re-enables them only
			// in that case.
			m_Deactivate = true;
			GameGestures.ActivateGestures (false);
		}
	}

	public override void RemoveBuff (System.Collections.Generic.List<BuffBase> buffList)
	{
		base.RemoveBuff (buffList);
		if (m_Deactivate)
		{
			GameGestures.ActivateGestures (true);
		}
	}
}
