/*
 * Smoke debuff that covers the screen with a smoke background, but only when the affected object
 * is the local player.
 */
using UnityEngine;

public class DebuffSmokeGrenade : DebuffBase
{
	public DebuffSmokeGrenade(float duration)
	: base()
	{
		SetDuration(duration);
	}


	override protected void AttachAnimation()
	{
		base.AttachAnimation();

		if (m_Target != null && m_Target == GetGameManager().m_MyPlayer)
		{
            GUI3DWorld_New.m_Instance.MakeSmokeBackground ();
        }
	}

	override protected void DetachAnimation()
	{
		base.DetachAnimation();

		// The same local-player check as on attach keeps the show and remove calls paired.
		if (m_Target != null && m_Target == GetGameManager().m_MyPlayer)
		{
            GUI3DWorld_New.m_Instance.RemoveSmokeBackground();
        }
	}
}
