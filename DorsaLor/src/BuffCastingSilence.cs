/*
 * Calls SilenceObject on the target at every update. Removal stops the parent spell, and the
 * detach step stops that spell's animation on the owner, so m_ParentSpell must be set.
 */
using UnityEngine;

public class BuffCastingSilence : BuffBase, ISilence
{
	public BuffCastingSilence(float duration)
	{
		SetDuration(duration);
		m_BuffType = BuffType.DebuffCastingStun;
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);

		m_Target.SilenceObject(this);
	}

	public override void RemoveBuff(System.Collections.Generic.List<BuffBase> buffList)
	{
		m_ParentSpell.StopSpell();
		base.RemoveBuff(buffList);
	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		GameMobBase mob = m_Parent as GameMobBase;
		if (mob != null)
		{
			mob.StopSpellAnimation(m_ParentSpell.m_SpellType);
		}
	}

	public override bool CanBeDispelledFromEnemy()
	{
		return false;
	}
}
