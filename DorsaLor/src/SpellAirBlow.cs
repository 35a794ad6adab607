using System;
using UnityEngine;

/// <summary>
/// A gust (a bounce pad in the scene): every mob its area touches is thrown m_Distance along
/// GetPushDirection at m_Velocity. The values are set on the scene object that holds the spell.
/// </summary>
[Serializable]
public class SpellAirBlow : ActiveSpell
{
	public float m_Distance = 10f;

	public float m_Velocity = 20f;

	private BuffFastMovement m_PushBuff;

	private const float c_BuffDuration = 10f;

	public SpellAirBlow()
	{
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_PushBuff = new BuffFastMovement(c_BuffDuration);
		m_PushBuff.m_ParentSpell = this;
		m_PushBuff.m_ChargeSpeed = m_Velocity;
	}

	protected override float GetVelocity()
	{
		return m_Velocity;
	}

	/// <summary>
	/// Onward along the way the target faces.
	/// </summary>
	protected virtual Vector3 GetPushDirection(BaseObject target)
	{
		Vector3 up = -GetPhysicsManager().GetGravityForPosition(target.GetLocalPosition());
		return PhysicsManager.GetLookVectorProjection(target.m_Transform.forward, up).normalized;
	}

	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		Push(target);
		return damageFromServer;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		Push(target);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	private void Push(BaseObject target)
	{
		if (!(target is GameMobBase) || !GetGameManager().IsResponsibleForDecisions())
		{
			return;
		}
		Vector3 start = target.GetLocalPosition();
		Vector3 end = start + GetPushDirection(target) * m_Distance;
		bool changed;
		FastMovement.CheckPointsForCollisionStatic(target, m_Distance, start, ref end, out changed);
		ApplySpecialEffectOnTarget(target, start, end);
	}

	public override void ApplySpecialEffectOnTarget(BaseObject target, Vector3 firstVector, Vector3 secondVector)
	{
		base.ApplySpecialEffectOnTarget(target, firstVector, secondVector);
		if (m_PushBuff != null)
		{
			m_PushBuff.PrepareCharging(firstVector, secondVector, target);
		}
	}
}
