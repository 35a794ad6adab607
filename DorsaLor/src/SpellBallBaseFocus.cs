/*
 * Joins a ball spell to a TargetFocusHelper that tracks the focused target. Matching gestures only
 * change the focus, UpdateSpell drives the helper each frame, and the helper's state is saved and
 * loaded with the spell. A server cast with a target stores it in m_TargetToAttack and launches
 * toward it. When the ball's movement is a BallMovement_Target, it is re-initialised to home on
 * that object. ApplyParentChange creates the helper, so it must run before the focus, gesture and
 * serialization methods, which use the helper without a null check.
 */
using SimpleJSONExt;
using UnityEngine;

/// <summary>
/// A ball spell that locks on a target (a tap on it) and throws a homing ball at it again and
/// again while the focus holds (auto attack), through TargetFocusHelper.
/// </summary>
public class SpellBallBaseFocus : SpellBallBase, ISpellFocus
{
	protected TargetFocusHelper m_FocusHelper;

	protected BaseObject m_TargetToAttack;

	protected float m_AutoAttackDistance;

	public SpellBallBaseFocus(JSONClass json, JSONClass baseJson)
		: base(json, baseJson)
	{
		// The value under "base" is the auto attack distance. Anything below 1, for example 0.5,
		// is replaced by CommonParameters.GetAutoAttackDistance().
		m_AutoAttackDistance = GetValueForKey("base", json, baseJson).AsFloat;
		if (m_AutoAttackDistance < 1f)
		{
			m_AutoAttackDistance = CommonParameters.GetAutoAttackDistance();
		}
	}

	public SpellBallBaseFocus(int damage, float cooldown, float powerScale, float velocity, float size)
		: base(damage, cooldown, powerScale, velocity, size)
	{
		m_AutoAttackDistance = CommonParameters.GetAutoAttackDistance();
	}

	public SpellBallBaseFocus(JSONClass json, JSONClass baseJson, GameObject prefab)
		: this(json, baseJson)
	{
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		// The previous helper is cleared, not just dropped, before a new one is made for the new
		// parent.
		ClearFocusHelper();
		m_FocusHelper = new TargetFocusHelper(this, this);
	}

	public Vector3 GetFirstPoint()
	{
		return m_Parent.GetLocalPosition();
	}

	public virtual void SetTargetForCheck(BaseObject target)
	{
	}

	public virtual bool IsTargetFocused(BaseObject target)
	{
		// The target argument is ignored; the result only says whether the helper holds any focus.
		return m_FocusHelper.IsTargetFocused();
	}

	public virtual bool CanAutoAttackBack()
	{
		return true;
	}

	public virtual bool CanAttackWithoutTarget()
	{
		return true;
	}

	public virtual bool CanCast()
	{
		return true;
	}

	public float GetAutoAttackDistance()
	{
		return m_AutoAttackDistance;
	}

	public float GetAutoAttackDistanceSqr()
	{
		// For a distance of 8 this gives 64, for comparing against squared distances.
		return m_AutoAttackDistance * m_AutoAttackDistance;
	}

	public virtual void SendSpellRequestTarget(BaseObject focus)
	{
		m_Parent.CreateSpellMethodTarget(this, focus, null);
	}

	public void SetFocus(BaseObject focus)
	{
		m_FocusHelper.SetFocus(focus);
	}

	public void CancelAutoAttack()
	{
		// Clearing the focus is how auto attack stops.
		SetFocus(null);
	}

	protected void SetFocusWithGesture(GameGestures.GestureTouch gesture)
	{
		m_FocusHelper.SetFocusWithGesture(gesture);
	}

	public void ClearFocusHelper()
	{
		if (m_FocusHelper != null)
		{
			m_FocusHelper.ClearFocusHelper();
		}
	}

	public override void ClearSpellVisualInfo()
	{
		base.ClearSpellVisualInfo();
		ClearFocusHelper();
	}

	/// <summary>
	/// A matching gesture only updates the focus.
	/// </summary>
	public override bool CheckGesture(GameGestures.GestureTouch gesture)
	{
		if (m_GestureType == gesture.type)
		{
			SetFocusWithGesture(gesture);
		}
		// Always returns false, whether or not the gesture matched.
		return false;
	}

	protected virtual void UpdateFocusSpell()
	{
		m_FocusHelper.UpdateFocusHelper();
	}

	public override void UpdateSpell(float deltaTime)
	{
		base.UpdateSpell(deltaTime);
		// The null check lets updates run before a parent has been set and the helper exists.
		if (m_FocusHelper != null)
		{
			UpdateFocusSpell();
		}
	}

	public override JSONClass SerializeSpell()
	{
		JSONClass node = base.SerializeSpell();
		// Focus state goes into the same node as the base data, and DeserializeSpell reads it back
		// from that node.
		m_FocusHelper.SerializeSpell(node);
		return node;
	}

	public override void DeserializeSpell(JSONClass node)
	{
		base.DeserializeSpell(node);
		m_FocusHelper.DeserializeSpell(node);
	}

	/// <summary>
	/// The object the homing ball flies to.
	/// </summary>
	protected virtual BaseObject GetDestinationTarget()
	{
		return m_TargetToAttack;
	}

	protected virtual Vector3 GetDestinationPoint(BaseObject target)
	{
		return target.GetLocalPosition();
	}

	/// <summary>
	/// The ball at the focused target: a homing ball when the prefab can home.
	/// </summary>
	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, BaseObject target)
	{
		m_TargetToAttack = target;
		if (target == null)
		{
			// A null target reaches the point overload with Vector3.zero, which refuses it, so the
			// cast fails with m_TargetToAttack left null.
			return CreateSpellFromServer(creationTime, firstPoint, Vector3.zero);
		}
		if (!base.CreateSpellFromServer(creationTime, firstPoint, target))
		{
			return false;
		}
		// Aimed at the target's current position; GetDestinationTarget then hands the same target
		// to the homing movement in LaunchSpellBall.
		LaunchBall(creationTime, firstPoint, GetDestinationPoint(target));
		return true;
	}

	/// <summary>
	/// A cast at a point (no target) flies straight.
	/// </summary>
	public override bool CreateSpellFromServer(ushort creationTime, Vector3 firstPoint, Vector3 secondPoint)
	{
		if (secondPoint == Vector3.zero)
		{
			// A point of exactly Vector3.zero counts as no destination, and the cast fails.
			return false;
		}
		// Cleared so that LaunchSpellBall does not make this straight ball home on an earlier
		// target.
		m_TargetToAttack = null;
		return base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
	}

	protected override PrefabBufferAdvanced.PrefabInfoBallObject LaunchSpellBall(ushort creationTime, Vector3 location, Vector3 forward, Vector3 up, PrefabBufferAdvanced.PrefabInfoBallObject prefabInfo)
	{
		PrefabBufferAdvanced.PrefabInfoBallObject info = base.LaunchSpellBall(creationTime, location, forward, up, prefabInfo);
		BaseObject destination = GetDestinationTarget();
		if (info == null || destination == null)
		{
			// Without a prefab or a destination, the straight ball from the base launch stays as
			// it is.
			return info;
		}
		BallMovement_Target homing = info.m_BallMovement as BallMovement_Target;
		// Only homing movements are re-initialised; other movement types keep the straight
		// velocity set by the base.
		if (homing != null)
		{
			homing.InitBall(GetPhysicsManager(), GetVelocity(), destination);
			// InitBall clears the effect, so it is handed over again after it.
			if (GetGameManager().IsResponsibleForDecisions())
			{
				homing.SetEffect(this, info.m_TriggerBall);
			}
		}
		return info;
	}
}
