using UnityEngine;

/// <summary>
/// A snare trap: enemy mobs within m_Radius of the trap take the damage and cannot move for
/// m_Duration.
/// </summary>
public class SpellTrapTrap : SpellAttackMobsInArea
{
	protected float m_Duration;

	private DebuffImmobilize m_Immobilize;

	public SpellTrapTrap(int damage, float duration)
		: base(damage, 0f, 0f)
	{
		m_Duration = duration;
	}

	protected override void ApplyParentChange()
	{
		base.ApplyParentChange();
		m_Immobilize = new DebuffImmobilize(m_Duration);
		m_Immobilize.m_ParentSpell = this;
	}

	protected override int ApplyEffectOnTargetEnemy(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		target.AddBuff(m_Immobilize);
		return base.ApplyEffectOnTargetEnemy(target, flag, damageFromServer);
	}

	public override float GetDurationForUI()
	{
		return m_Duration;
	}
}
