/*
 * Builds a physical melee auto-attack that reads its hit delay and reach from JSON and tracks its
 * target through a TargetFocusHelper. The helper is created in ApplyParentChange, so the focus,
 * update and serialization calls depend on the parent being set first. Server creation schedules a
 * SpellTriggerHit, but only on the side responsible for decisions. The hit is either a sphere
 * placed along the aim direction or a hit on a specific target.
 */
using System;
using UnityEngine;
using DorsaLor;
using SimpleJSONExt;


using Type = System.Int32;
using Types = System.Byte;

public class SpellMeleeAttack : ActiveSpell, ISpellFocus
{
	/// <summary>
	/// Radius of the hit sphere, also reported through GetAttackRadius.
	/// </summary>
	private const float AttackRadius = 0.5f;

    TargetFocusHelper m_FocusHelper;

#region Properties
    float m_AutoAttackDistance;
    float m_AttackDelay;
#endregion Properties

#region Methods

	public SpellMeleeAttack(SimpleJSONExt.JSONClass json, SimpleJSONExt.JSONClass baseJson)
		: base(json, baseJson)
	{
		m_DamageType = DamageType.Physic;

		// "delay" is the time before the hit lands; the generic execution delay is zeroed, so the
		// timing comes from SpellTriggerHit alone.
		m_AttackDelay = GetValueForKey("delay", json, baseJson).AsFloat;
		c_SpellExecutionDelay = 0f;

		m_AutoAttackDistance = GetValueForKey("base", json, baseJson).AsFloat;
		// A configured reach below 1, including a missing key read as 0, falls back to the common
		// auto-attack distance.
		if (m_AutoAttackDistance < 1f)
			m_AutoAttackDistance = CommonParameters.GetAutoAttackDistance();
	}

    //
    // ISpellFocus implemetation
    //
    public Vector3 GetFirstPoint()
    {
        return m_Parent.GetLocalPosition();
    }

    public void SetTargetForCheck(BaseObject target)
    { }

    public float GetAttackRadius()
    {
        return SpellMeleeAttack.AttackRadius;
    }

    public bool CanAutoAttackBack()
    {
        return true;
    }

    public float GetAutoAttackDistance()
    {
        return m_AutoAttackDistance;
    }

    public float GetAutoAttackDistanceSqr()
    {
        return m_AutoAttackDistance * m_AutoAttackDistance;
    }

    protected override void ApplyParentChange()
    {
        base.ApplyParentChange();
        // Recreated on each parent change, with this spell as both arguments.
        m_FocusHelper = new TargetFocusHelper(this, this);
    }

    public virtual bool IsTargetFocused(BaseObject target)
    {
        // The target argument is ignored; the helper's own focus state decides the result.
        return m_FocusHelper.IsTargetFocused();
    }

    public void SetFocus(BaseObject focus)
    {
        m_FocusHelper.SetFocus(focus);
    }

    public void CancelAutoAttack()
    {
        SetFocus(null);
    }

    public override void UpdateSpell(float deltaTime)
    {
        base.UpdateSpell(deltaTime);

        m_FocusHelper.UpdateFocusHelper();
    }

    public virtual void SendSpellRequestTarget(BaseObject focus)
    {
        m_Parent.CreateSpellMethodTarget(this, focus, null);
    }

    public override bool CheckGesture(GameGestures.GestureTouch gesture)
    {
        // Only sets focus on a matching gesture type and always returns false.
        if (m_GestureType == gesture.type)
            SetFocusWithGesture(gesture);
        return false;
    }

    protected void SetFocusWithGesture(GameGestures.GestureTouch gesture)
    {
        m_FocusHelper.SetFocusWithGesture(gesture);
    }

    public void ClearFocusHelper()
    {
        // Null-guarded because this can be called before ApplyParentChange has created the helper.
        if (m_FocusHelper != null)
            m_FocusHelper.ClearFocusHelper();
    }
	
	//
	// ElementBase stuff
	//
	public override void ClearSpellVisualInfo()
	{
		base.ClearSpellVisualInfo();
        ClearFocusHelper();
	}
#endregion Methods

    public virtual bool CanAttackWithoutTarget()
    {
        return true;
    }

    public virtual bool CanCast()
    {
        return true;
    }

    public override JSONClass SerializeSpell()
    {
        JSONClass resultNode = base.SerializeSpell();
        // Appends the focus helper's state to the base node; DeserializeSpell reads it back in the
        // same order.
        m_FocusHelper.SerializeSpell(resultNode);
        return resultNode;
    }

    public override void DeserializeSpell(JSONClass node)
    {
        base.DeserializeSpell(node);
        m_FocusHelper.DeserializeSpell(node);
    }

    public override bool CreateSpellFromServer(UInt16 creationTime, Vector3 firstPoint, Vector3 secondPoint)
    {
        var manager = GetGameManager();
        if (manager.IsResponsibleForDecisions())
        {
            // The hit sphere's offset is the aim direction scaled to the reach. From (0,0,0) to
            // (3,0,4) with reach 2, the offset is (1.2,0,1.6).
            SpellTriggerHit.SetEffect(
                this,
                m_AttackDelay,
                (secondPoint - firstPoint).normalized * m_AutoAttackDistance,
                SpellMeleeAttack.AttackRadius);
        }

        return base.CreateSpellFromServer(creationTime, firstPoint, secondPoint);
    }

    public override bool CreateSpellFromServer(UInt16 creationTime, Vector3 firstPoint, BaseObject target)
    {
        // Focus is set even when target is null, which clears it.
        SetFocus(target);

        if (target != null)
        {
            var manager = GetGameManager();
            if (manager.IsResponsibleForDecisions())
            {
                SpellTriggerHit.SetEffect(this, m_AttackDelay, target);
            }
            return base.CreateSpellFromServer(creationTime, firstPoint, target);
        }

        // With no target, the hit falls back to the point overload, aimed from firstPoint toward
        // the world origin.
        return CreateSpellFromServer(creationTime, firstPoint, Vector3.zero);
    }

    public override BaseObject.ErrorType IsSpellInstantiationAppropriate(ref Vector3 FirstPoint, ref Vector3 SecondPoint, out bool vectorsWereChanged)
    {
        // Accepts every cast without adjusting the points.
        vectorsWereChanged = false;
        return BaseObject.ErrorType.None;
    }
}
