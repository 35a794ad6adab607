/*
 * Stacking slow that turns into an immobilizing freeze. When stacks reach the maximum (above 1),
 * the side that makes decisions applies the freeze and ends the slow. The freeze instance is
 * created up front and configured through the setters.
 */
using UnityEngine;

public class DebuffSlowToStop : DebuffBase
{
	protected float m_SlowdownValue;
	/// <summary>
	/// Freeze applied when the stack threshold is reached; its parent spell is pointed at this buff
	/// in ApplyParentChange.
	/// </summary>
	protected DebuffFreeze m_Freeze;

	protected GameObject vortex;

	public DebuffSlowToStop ()
	{
		m_BuffType = BuffType.DebuffSlowDown;
		// Parameterless form leaves the slow value and freeze duration to be set later through
		// SetSlowValue and SetImmoDuration.
		m_Freeze = new DebuffFreeze ();
	}

	public DebuffSlowToStop (float duration, float slowVal, float immoDuration)
	{
		SetDuration (duration);
		m_SlowdownValue = slowVal;
		m_BuffType = BuffType.DebuffSlowDown;
		m_Freeze = new DebuffFreeze (immoDuration);
	}

	public void SetSlowValue (float value)
	{
		m_SlowdownValue = value;
	}

	public void SetImmoDuration (float val)
	{
		if (m_Freeze != null)
			m_Freeze.SetDuration (val);
	}

	public void SetStackSize (short val)
	{
		m_MaxStacksCount = val;
	}

	protected override void ApplyParentChange ()
	{
		if (m_Freeze != null)
		{
			m_Freeze.m_ParentSpell = this;
		}
	}

	public override void UpdateBuffIfNecessary (BuffBase spell)
	{
		base.UpdateBuffIfNecessary (spell);
		// Only the instance responsible for decisions checks the freeze threshold, so the freeze
		// is triggered in one place.
		if (GetGameManager ().IsResponsibleForDecisions ())
			AddImmobilize ();
	}

	protected virtual void AddImmobilize ()
	{
		// For example, with a maximum of 3, the third stack freezes the target. A maximum of 1
		// never freezes.
		if (m_StacksCount == m_MaxStacksCount && m_MaxStacksCount > 1 && m_Freeze != null)
		{
			ApplyEffectOnTargetEnemy (m_Target);
			// Slow ends once the target is frozen.
			StopBuff ();
		}
	}

	protected override int ApplyEffectOnTargetEnemy (BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		if (m_Freeze != null)
		{
			// Adds the freeze debuff, not this slow, to the target.
			target.AddBuff (m_Freeze);
		}
		return base.ApplyEffectOnTargetEnemy (target, flag, damageFromServer);
	}

	public override void UpdateBuff (float deltaTime)
	{
		base.UpdateBuff (deltaTime);

		GameMobBase gameMobBase = m_Target as GameMobBase;
		if (gameMobBase != null)
		{
			// Slow scales with stacks. For example, 0.15 × 2 stacks gives 0.3.
			gameMobBase.SetVelocityDebuffValue (m_SlowdownValue * m_StacksCount);
		}
	}

	protected override void AttachAnimation ()
	{
		vortex = PrefabManager.GetInstantiatedPrefab (PrefabSpellsCommon.DebuffFrostSlowdown,
			m_Target.m_Transform, m_Parent.GetSkinForSpells ());
		vortex.transform.parent = m_Target.m_Transform;
		m_Target.NewObjectWasAttached (vortex);
	}

	protected override void DetachAnimation ()
	{
		base.DetachAnimation ();
		if (vortex != null)
		{
			m_Target.RemoveAttachedObject (vortex);
			PrefabsBuffer.LetPrefabGo (vortex);
		}
	}
}
