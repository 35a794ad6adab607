/*
 * Channeled teleport of the parent. The buff lasts twice the cast time, and when the separate
 * countdown reaches zero on the decision-making side, the player is force-moved to
 * GetTeleportPoint. Effects appear at both the start and the destination on attach. If the cast
 * did not complete, detach destroys them at once.
 */
using UnityEngine;

public class BuffTeleport : BuffBase {

	private const float ScaleTime = 2f;
	
	private float m_CastingTime;
	private Vector3 m_TeleportPosition;
	private GameObject m_Animation;
	private GameObject m_AnimationEnd;

	private bool m_Completed;

	public BuffTeleport (float duration) {
		
		m_CastingTime = duration;
		// Doubling the duration keeps the buff alive past the cast time. Completion is decided by
		// m_CastingTime.
		SetDuration (duration * ScaleTime);
		
		m_IcoType = PrefabUnsorted.IcoReturnToTheShip;
	}

	public void SetTeleportPosition(Vector3 pos)
	{
		m_TeleportPosition = pos;
	}
	
	public override bool CanBeDispelledFromEnemy() {
		return false;
	}
	
	public override bool CanBeDispelledFromFriend() {
		return false;
	}

	/// <summary>
	/// Subclasses can override this to choose the destination. By default it is whatever
	/// SetTeleportPosition stored.
	/// </summary>
	protected virtual Vector3 GetTeleportPoint()
	{
		return m_TeleportPosition;
	}
	
	protected override int ApplyEffectOnTargetFriend (BaseObject target, byte flag = 0, ushort damageFromServer = 0) {

		m_Completed = true;
		// MaxValue keeps the countdown from reaching zero again while the buff is still present.
		m_CastingTime = float.MaxValue;

		if (GetGameManager().IsResponsibleForDecisions ()) 
		{
			(m_Parent as GamePlayer).ForceMovePlayer (GetTeleportPoint ());
		}

		return 0;
	}
	
	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		
			// The countdown runs on every side, but only the decision-making side triggers the
			// move.
			m_CastingTime -= deltaTime;
			if (m_CastingTime <= 0 && GetGameManager().IsResponsibleForDecisions ())
			{
				ApplyEffectOnTargetFriend (m_Parent);
			}
	}

	protected override void AttachAnimation ()
	{
		if (m_Animation != null)
		{
			PrefabsBuffer.LetPrefabGo(m_Animation);
		}

		if (m_AnimationEnd != null)
		{
			PrefabsBuffer.LetPrefabGo(m_AnimationEnd);
		}

		m_Animation = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Teleport_Effect, m_Target.m_Transform, m_Parent.GetSkinForSpells());

		// The destination effect is placed at attach time, so the teleport point must already be
		// known by then.
		m_AnimationEnd = PrefabManager.GetInstantiatedPrefab(PrefabSpellsCommon.Teleport_Effect, GetTeleportPoint(), m_Target.m_Transform.localRotation, m_Parent.GetSkinForSpells());

		GameMobBase mob = m_Parent as GameMobBase;
		
		if (mob != null)
		{
			mob.m_MobAnimation.PlayDanceAnimation();
		}
	}
	
	public override float GetDurationProportion() {
		// For a 2 s cast (full duration 4 s) with 1 s left, this gives 1 / 4 × 2 = 0.5.
		return m_CastingTime / m_FullDuration * ScaleTime;
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();

		GameMobBase mob = m_Parent as GameMobBase;
		
		if (mob != null)
		{
			mob.m_MobAnimation.StopDanceAnimation();
		}

		// A cancelled cast destroys both effects immediately. After a completed cast, they are not
		// destroyed here.
		if (m_Completed == false)
		{
			ObjDestruction script = m_Animation.GetComponent<ObjDestruction>();
			script.DestroyNow();

			script = m_AnimationEnd.GetComponent<ObjDestruction>();
			script.DestroyNow();
		}

		m_Animation = m_AnimationEnd = null;
	}
}
