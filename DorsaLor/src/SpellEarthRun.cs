/*
 * A dash spell on top of FastMovement that puts an earth-run buff on its caster, plus an immunity
 * buff that lasts just as long. While the run buff is active, a tap sends an additional request.
 * Validation turns that request into a left or right direction, and the server path makes the run
 * buff jump off that way. ApplyParentChange must run before a cast so the immunity buff exists.
 * Stopping the spell also ends the immunity buff if it is still active.
 */
using UnityEngine;
using DorsaLor.Mobs.Welrora.Sensor;

public class SpellEarthRun : FastMovement
{
	private const float ChargeHeight = 3.0f;

	private BuffImmune m_ImmuneBuff;
	private BuffBase m_ActiveImmuneBuff;

	private float m_Duration;

	public SpellEarthRun(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson) : base(json, baseJson)
	{
		m_Duration = GetValueForKey("duration", json, baseJson).AsFloat;
	}

	public override bool CheckAdditionalGesture(GameGestures.GestureTouch gesture)
	{
		if (m_ActiveBuff != null && m_ActiveBuff.isActive() && gesture.type == GameGestures.GestureType.Tap)
		{
			Vector3 projectionOfThePoint = GetPhysicsManager().GetProjectionOfThePoint(gesture.GetCastPoint());

			m_Parent.SendSpellAdditionalRequest(this, m_Parent.GetLocalPosition(), projectionOfThePoint);
		}

		// This returns false even when a tap was turned into a request.
		return false;
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}

	public override BaseObject.ErrorType IsSpellAdditionalInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint)
	{
		if (m_ActiveBuff != null && m_ActiveBuff.isActive())
		{
			Vector3 right = m_Parent.m_Transform.right;

			// Only the side matters: SecondPoint becomes the caster's unit right vector or its
			// negation, so any tap to the left gives -right, whatever its distance.
			if (Vector3.Dot(right, SecondPoint - FirstPoint) >= 0)
			{
				SecondPoint = right;
			}
			else
			{
				SecondPoint = -right;
			}

			return BaseObject.ErrorType.None;
		}

		return BaseObject.ErrorType.NoActiveItem;
	}

	public override bool CreateSpellAdditionalFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (!base.CreateSpellAdditionalFromServer(creationTime, firstPoint, secondPoint))
		{
			return false;
		}

		if (m_ActiveBuff != null && m_ActiveBuff.isActive())
		{
			(m_ActiveBuff as BuffEarthRun).JumpOff(m_Parent.GetLocalPosition(), secondPoint);
		}

		return true;
	}

	protected override void MakeBuff()
	{
		// The run buff gets the configured duration as its second argument.
		m_FastBuff = new BuffEarthRun(10f, m_Duration);
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();

		m_ImmuneBuff = new BuffImmune();
		m_ImmuneBuff.m_ParentSpell = this;
	}

	public override void StopSpell()
	{
		base.StopSpell();

		if (m_ActiveImmuneBuff != null && m_ActiveImmuneBuff.isActive())
		{
			m_ActiveImmuneBuff.StopBuff();
		}
	}

	protected override void CheckPointsForCollision(Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged, float height = 0)
	{
		// The height argument is ignored; collision checks here always use ChargeHeight.
		CheckPointsForCollisionStatic(m_Parent, GetDistance(), FirstPoint, ref SecondPoint, out vectorsWereChanged, ChargeHeight);
	}

	protected override void ApplyBuffOnParent(Vector3 firstPoint, Vector3 secondPoint)
	{
		base.ApplyBuffOnParent(firstPoint, secondPoint);

		if (m_ActiveBuff != null)
		{
			// The immunity is given the run buff's duration, and the returned instance is kept so
			// StopSpell can end it early.
			m_ImmuneBuff.SetDuration(m_ActiveBuff.GetDuration());

			m_ActiveImmuneBuff = m_Parent.AddBuff(m_ImmuneBuff);
		}
	}

	public override void CastSpell(BaseObject target, Intellect intellect)
	{
		m_Parent.SendSpellRequest(this, m_Parent.GetLocalPosition(), target.GetLocalPosition());
	}

	public override SpellClass CheckSpellClass()
	{
		return SpellClass.Neutral;
	}
}
