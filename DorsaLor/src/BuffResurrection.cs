/*
 * Channels a resurrection on a dead target. The buff's duration is twice the cast time, and the
 * cast time counts down on its own. When it reaches zero on the decision-making side, the target
 * is revived and the buff stops. The countdown runs only after SetResurrectionTarget has supplied
 * a target. Attach and detach drive the effect on the target, the caster's resurrect animation and
 * the GUI start and end events.
 */
using UnityEngine;

public class BuffResurrection : BuffBase {
	
	private const float ScaleTime = 2f;
	
	private float m_CastingTime;
	private BaseObject m_CastTarget;
	private GameObject m_Animation;
	
	public BuffResurrection (float duration) {
		
		m_CastingTime = duration;
		// The buff lasts twice the cast time, so it does not expire before the cast can complete.
		// Completion is decided by m_CastingTime, not by the buff's own duration.
		SetDuration (duration * ScaleTime);

		m_IcoType = PrefabUnsorted.IcoReturnToTheShip;
	}

	public void SetResurrectionTarget(BaseObject target)
	{
		m_CastTarget = target;
	}
	
	public override bool CanBeDispelledFromEnemy() {
		return false;
	}
	
	public override bool CanBeDispelledFromFriend() {
		return false;
	}

	protected override int ApplyEffectOnTargetFriend (BaseObject target, byte flag = 0, ushort damageFromServer = 0) {
		
		// Pushing the cast time to MaxValue keeps later updates from reaching zero again before
		// the buff is gone.
		m_CastingTime = float.MaxValue;

		target.RessurectObject (CommonParameters.GetResurrectionHitpoints (), true, true);

		StopBuff ();

		return 0;
	}
	
	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		
		if (m_CastTarget != null)
		{
			m_CastingTime -= deltaTime;
			
			// The cast is abandoned once the target is alive again or fully dead. Otherwise it
			// fires only when the countdown is done and this side makes decisions.
			if (m_CastTarget.IsDead() == false || m_CastTarget.IsDeadFully() == true)
			{
				StopBuff ();
			}
			else if (m_CastingTime <= 0 && GetGameManager().IsResponsibleForDecisions ())
			{
				ApplyEffectOnTargetFriend (m_CastTarget);
			}
		}
	}

	protected override void AttachAnimation ()
	{
		// An animation left over from an earlier attach is released first, so repeated attaches do
		// not leak pooled effects.
		if (m_Animation != null)
		{
			PrefabsBuffer.LetPrefabGo(m_Animation);
		}

		if (m_CastTarget != null)
		{
			m_Animation = PrefabManager.GetClientOnlyPrefabCopyLocal(PrefabPlayerClient.Resurrect_Effect, m_CastTarget.m_Transform);
		}

		GameMobBase mob = m_Parent as GameMobBase;

		if (mob != null)
		{
			mob.m_MobAnimation.StartResurrectAnimation ();

			if (m_CastTarget != null)
			{
				mob.PlaySpellAnimation(m_ParentSpell as ActiveSpell, m_CastTarget.GetLocalPosition());
			}
		}

		GUIEventManager.OnBuffResurrectStart(m_Parent);
	}
	
	public override float GetDurationProportion() {
		// The proportion is measured against the cast time, not the doubled duration. For a 3 s
		// cast (full duration 6 s) with 1.5 s left, 1.5 / 6 × 2 = 0.5.
		return m_CastingTime / m_FullDuration * ScaleTime;
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();

		GameMobBase mob = m_Parent as GameMobBase;
		
		if (mob != null)
		{
			mob.m_MobAnimation.StopResurrectAnimation ();
		}

		// The animation is released whether the cast completed here, elsewhere or was cancelled.
		if (m_Animation != null)
		{
			PrefabsBuffer.LetPrefabGo(m_Animation);
		}
		
		m_Animation = null;

		GUIEventManager.OnBuffResurrectEnd(m_Parent);
	}
}
