/*
 * Dash companion to SpellShuriken. A gesture of m_GestureType near a target marked by the
 * shuriken's aim debuff picks the closest marked target, focuses it and sends a request. A
 * successful server creation starts a charge toward the given point, names the target to attack
 * and uses up that target's mark. m_SpellShuriken must be linked by SpellShuriken before any
 * gesture is checked. Several ISpellFocus members are empty or return constants.
 */
using static GameGestures;
using UnityEngine;

public class SpellShurikenFastMovement : FastMovement, ISpellFocus
{
	private BuffFastMovementShuriken m_FastMovement;

	public SpellShuriken m_SpellShuriken;

	private BaseObject m_Focus;

	public SpellShurikenFastMovement(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_Distance = ElementBase.GetValueForKey("distance", json, baseJson).AsFloat;
		m_ChargeSpeed = ElementBase.GetValueForKey("velocity", json, baseJson).AsFloat;
		m_Radius = ElementBase.GetValueForKey("radius", json, baseJson).AsFloat;
		m_DamageType = DamageType.Physic;
	}

	public void SetTargetForCheck(BaseObject target)
	{
	}

	public virtual bool CanAttackWithoutTarget()
	{
		return true;
	}

	public bool CanAutoAttackBack()
	{
		return false;
	}

	public override bool CheckGesture(GestureTouch gesture)
	{
		if (gesture.type == m_GestureType)
		{
			Vector3 projectionOfThePoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetCastPoint());
			BaseObject baseObject = null;
			// The start value 4r² is the square of 2r, so only targets within twice the radius
			// count. It then shrinks to the best distance found, so the closest target wins. For
			// example, with radius 1 the limit is 2 units.
			float num = 4f * m_Radius * m_Radius;
			for (int i = 0; i < m_SpellShuriken.m_ActiveTargets.Count; i++)
			{
				float sqrMagnitude = (projectionOfThePoint - m_SpellShuriken.m_ActiveTargets[i].m_Target.GetLocalPosition()).sqrMagnitude;
				if (sqrMagnitude < num)
				{
					num = sqrMagnitude;
					baseObject = m_SpellShuriken.m_ActiveTargets[i].m_Target;
				}
			}
			if (baseObject != null)
			{
				SetFocus(baseObject);
				m_Parent.SendSpellRequest(this, baseObject);
				return true;
			}
		}
		return false;
	}

	public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
	{
		// Always returns None; the only effect is that the collision check may shorten the second
		// point.
		CheckPointsForCollision(FirstPoint, ref SecondPoint, out vectorsWereChanged);
		return BaseObject.ErrorType.None;
	}

	public void ClearFocusHelper()
	{
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		// Replaces whatever buff the base set with a shuriken-specific one that carries distance
		// and radius.
		m_FastBuff = new BuffFastMovementShuriken(m_Distance, m_Radius);
		m_FastBuff.m_ParentSpell = this;
		m_FastBuff.m_ChargeSpeed = m_ChargeSpeed;
	}

	public bool IsTargetFocused(BaseObject target)
	{
		for (int i = 0; i < m_SpellShuriken.m_ActiveTargets.Count; i++)
		{
			if (target == m_SpellShuriken.m_ActiveTargets[i].m_Target)
			{
				return true;
			}
		}
		return false;
	}

	public void CancelAutoAttack()
	{
	}

	public float GetAutoAttackDistance()
	{
		return m_Distance;
	}

	public float GetAutoAttackDistanceSqr()
	{
		return m_Distance * m_Distance;
	}

	public bool CanCast()
	{
		// The dash can be cast only while at least one mark is active.
		return m_SpellShuriken.m_ActiveTargets.Count > 0;
	}

	public void SendSpellRequestTarget(BaseObject focus)
	{
	}

	public void SetFocus(BaseObject focus)
	{
		m_Focus = focus;
	}

	public Vector3 GetFirstPoint()
	{
		// Without a focus it logs an error and falls back to the caster's position.
		if (m_Focus == null)
		{
			Debug.LogError("Focuse is NULL");
			return m_Parent.GetLocalPosition();
		}
		return m_Focus.GetLocalPosition();
	}

	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, BaseObject target)
	{
		if (!base.CreateSpellFromServer(creationTime, firstPoint, target))
		{
			return false;
		}
		if (m_FastBuff != null)
		{
			// The charge runs from the caster's current position to firstPoint.
			m_ActiveBuff = m_FastBuff.InitCharging(m_Parent.GetLocalPosition(), firstPoint, m_Parent);
			(m_ActiveBuff as BuffFastMovementShuriken).m_TargetToAttack = target;
			// Only the first mark on the target is stopped and removed. The break keeps the index
			// from running past the shortened list.
			for (int num = 0; num < m_SpellShuriken.m_ActiveTargets.Count; num++)
			{
				if (m_SpellShuriken.m_ActiveTargets[num].m_Target == target)
				{
					m_SpellShuriken.m_ActiveTargets[num].StopBuff();
					m_SpellShuriken.m_ActiveTargets.RemoveAt(num);
					break;
				}
			}
		}
		return true;
	}
}
