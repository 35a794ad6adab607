/*
 * Built either from direct values, which also set physical damage, or from JSON. When the server
 * confirms a cast, the push vector is set from the two cast points. The deciding side then runs
 * the special effect on mobs within m_Radius of the first point. Each mob gets the spell's effect
 * and is charged along that vector by one shared movement buff.
 */
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// Throws every mob within m_Radius of the cast point m_Distance along the cast direction at
/// m_Velocity, and deals the damage to enemies among them.
/// </summary>
public class SpellTrampoline : SpellArea
{
	protected float m_Velocity;

	protected float m_Distance;

	private BuffFastMovement m_PushBuff;

	private Vector3 m_Direction;

	private const float c_BuffDuration = 10f;

	public SpellTrampoline(int damage, float velocity, float distance, float radius)
		: base(damage, 0f, 0f)
	{
		m_Velocity = velocity;
		m_Distance = distance;
		m_Radius = radius;
		m_DamageType = DamageType.Physic;
	}

	public SpellTrampoline(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Velocity = GetValueForKey("velocity", json, baseJson).AsFloat;
		m_Distance = GetValueForKey("distance", json, baseJson).AsFloat;
	}

	public float GetDistance()
	{
		return m_Distance;
	}

	protected override float GetVelocity()
	{
		return m_Velocity;
	}

	public override float GetDistanceForUI()
	{
		return m_Distance;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_PushBuff = new BuffFastMovement(c_BuffDuration);
		m_PushBuff.m_ParentSpell = this;
		// At zero or negative velocity the buff keeps its own charge speed.
		if (m_Velocity > 0f)
		{
			m_PushBuff.m_ChargeSpeed = m_Velocity;
		}
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}
		Vector3 up = -GetPhysicsManager().GetGravityForPosition(firstPoint);
		// After GetLookVectorProjection against up, the vector is scaled to length m_Distance: a
		// result of (3,0,4) with distance 10 gives (6,0,8).
		m_Direction = PhysicsManager.GetLookVectorProjection(secondPoint - firstPoint, up).normalized * m_Distance;
		if (GetGameManager().IsResponsibleForDecisions())
		{
			SpellCastArea.CastSpellAreaAtPointOnlyMobs_SpecialEffect(this, firstPoint, m_Radius, SpellCastArea.AllFlag);
		}
		return true;
	}

	public override void ApplySpecialEffectOnTarget(BaseObject target)
	{
		ApplyEffectOnTarget(target);
		ApplySpecialEffectOnTarget(target, target.GetLocalPosition(), target.GetLocalPosition() + m_Direction);
	}

	public override void ApplySpecialEffectOnTarget(BaseObject target, Vector3 firstVector, Vector3 secondVector)
	{
		if (GetGameManager().IsResponsibleForDecisions())
		{
			bool changed;
			// Only the deciding side may pull the end point back where it meets a collision; the
			// new point comes back in secondVector by reference.
			FastMovement.CheckPointsForCollisionStatic(target, m_Distance, firstVector, ref secondVector, out changed);
		}
		base.ApplySpecialEffectOnTarget(target, firstVector, secondVector);
		if (m_PushBuff != null)
		{
			m_PushBuff.PrepareCharging(firstVector, secondVector, target);
		}
	}
}
