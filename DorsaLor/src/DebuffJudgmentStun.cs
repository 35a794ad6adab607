using UnityEngine;

/// <summary>
/// Stun that plays the judgement animation on a mob target and raises its spell HP height to 7.5.
/// The animation ends when 1.2 s or less of the stun is left, or on detach, whichever comes first.
/// Friends cannot dispel it.
/// </summary>
public class DebuffJudgmentStun : DebuffStun {

	private GameMobBase m_Mob;

	public DebuffJudgmentStun(float duration):base(duration) 
	{
	}

	public override void UpdateBuff(float deltaTime) 
	{
        base.UpdateBuff(deltaTime);

		if (m_Mob != null && GetDuration () <= 1.2f)
		{
			Stop();
		}
	}

	public override bool CanBeDispelledFromFriend ()
	{
		return false;
	}

	protected override void AttachAnimation ()
	{
		base.AttachAnimation ();
		
		m_Mob = m_Target as GameMobBase;
		if (m_Mob != null)
		{
			m_Mob.m_MobAnimation.StartJudgementAnimation();
			m_Mob.SetSpellHPHeight(7.5f);
		}
	}
	
	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		
		Stop();
	}

	private void Stop()
	{
		if (m_Mob != null)
		{
			m_Mob.m_MobAnimation.StopJudgementAnimation();
			m_Mob.ResetSpellHPHeight();
			
			// Clearing the mob makes Stop run only once, whether the timer or the detach reaches
			// it first.
			m_Mob = null;
		}
	}
}
