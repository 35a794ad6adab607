/*
 * Runs a charge that lays a line of stones behind it and ends in a short jump-off.
 * CalculateDuration fixes the heading and how far stones may reach. On the side responsible for
 * decisions, each UpdateBuff advances a travelled distance. When that distance nears the next
 * stone slot, it raises m_CastingWall and sends a spell request. IsSpellInstantiationAppropriate
 * accepts the request only while that flag is set, and CreateSpellFromServer clears it before
 * spawning the stone trigger. Stopping an active charge starts a second, slower movement buff from
 * the jump-off point.
 */
using UnityEngine;

public class BuffEarthRun : BuffFastMovement
{
	const float StoneLength = 3.0f;
	const float JumpOffDistance = 2.0f;

	float m_CurrentDistance;
	float m_StonesDistance;

	Vector3 m_Direction;
	Vector3 m_JumpOffDirection;
	Vector3 m_JumpOffPoint;
	float m_MaxStonesDistance;

	BuffFastMovement m_JumpOff;

	float m_WallLifeTime;

	private bool m_CastingWall;

	public BuffEarthRun(float duration, float wallLifetime)
	:base(duration)
	{
		m_WallLifeTime = wallLifetime;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		// A fresh jump-off buff is built on each parent change so it shares the current parent
		// spell, and it moves at speed 4 rather than the run's speed.
		m_JumpOff = new BuffFastMovement(10);
		m_JumpOff.m_ParentSpell = m_ParentSpell;
		m_JumpOff.m_ChargeSpeed = 4.0f;
	}

	void JumpOff()
	{
		// Charges 2 units from the stored point along the stored direction, which by default are
		// the run's end point and heading.
		m_JumpOff.InitCharging(m_JumpOffPoint, m_JumpOffPoint + JumpOffDistance * m_JumpOffDirection, m_Parent);
	}

	public void JumpOff(Vector3 point, Vector3 dir)
	{
		m_JumpOffPoint = point;
		m_JumpOffDirection = dir;
		// The values must be stored first, because StopCharging launches the jump-off from them
		// when the run is still charging.
		StopCharging();
	}

	protected override void CalculateDuration()
	{
		base.CalculateDuration();
		m_JumpOffDirection = m_Direction = (m_EndPoint - m_StartPoint).normalized;
		m_JumpOffPoint = m_EndPoint;
		// Rounds the reachable distance down to whole stones: 1 s at speed 10 gives 10 / 3 = 3.33,
		// cast to 3, so 9 units.
		m_MaxStonesDistance = ((int)(m_MovementDuration * m_ChargeSpeed / StoneLength)) * StoneLength;
	}

	public override void StopCharging()
	{
		// A run that has already stopped does not start another jump-off.
		if(m_Charging)
		{
			base.StopCharging();
			JumpOff();
		}
		else
		{
			base.StopCharging();
		}
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);

		if (GetGameManager().IsResponsibleForDecisions())
		{
			m_CurrentDistance += m_ChargeSpeed * deltaTime;
			// A stone at distance d is requested once travel passes d - 3, and at most one stone
			// is requested per frame. With a 9-unit limit, stones go at 0, 3 and 6; placing the
			// one at 6 makes m_StonesDistance 9, which stops further requests.
			if (m_StonesDistance - StoneLength < m_CurrentDistance && m_StonesDistance < m_MaxStonesDistance)
			{
				m_CastingWall = true;
				m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), m_StartPoint + m_Direction * m_StonesDistance);
				m_StonesDistance += StoneLength;
			}
		}
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		vectorsWereChanged = false;
		return m_CastingWall ? BaseObject.ErrorType.Ok : BaseObject.ErrorType.CastError;
	}

	protected override PrefabBufferAdvanced.PrefabInfoAreaSpell GetPrefabInfoArea(PrefabSpellsCommon type)
	{
		return PrefabBufferAdvanced.GetInstantiatedSpellAreaColliderAlwaysOn(type, m_Parent.GetSkinForSpells(), this);
	}

	public override void PrefabWasInstantiatedForSpell(GameObject obj, bool areaSpell = false)	{}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		m_CastingWall = false;
		if(!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}

		PrefabBufferAdvanced.PrefabInfoAreaSpell prefabInfo = GetAndPreparePrefabInfoArea(PrefabSpellsCommon.EarthRunStone, secondPoint, m_Parent.m_Transform.localRotation);
		// Each stone trigger lasts m_WallLifeTime from creationTime.
		GetGameManager().PrepareTriggerAreaFullMethod(creationTime, prefabInfo, this, m_WallLifeTime, float.MaxValue, false, true);
		return true;
	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		GameMobBase mob = m_Parent as GameMobBase;
		if(mob != null)
		{
			MageAnimation mageAnim = mob.m_MobAnimation as MageAnimation;
			if(mageAnim != null)
			{
				mageAnim.StopEarthRun();
			}
		}
	}
}
