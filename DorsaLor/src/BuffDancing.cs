/*
 * Endless dance state with its icon hidden: the duration is float.MaxValue, neither side can
 * dispel it, and attach and detach start and stop the owner's dance animation when the owner is a
 * GameMobBase.
 */
using UnityEngine;

public class BuffDancing : BuffBase
{
	public BuffDancing()
	{
		SetDuration(float.MaxValue);
		m_ShowIcon = false;
	}

	public override bool IsFunny()
	{
		return true;
	}

	public override bool CanBeDispelledFromEnemy()
	{
		return false;
	}

	public override bool CanBeDispelledFromFriend()
	{
		return false;
	}

	protected override void AttachAnimation()
	{
		GameMobBase bm = m_Parent as GameMobBase;
		if (bm != null)
			bm.m_MobAnimation.PlayDanceAnimation();

	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		GameMobBase bm = m_Parent as GameMobBase;
		if (bm != null)
		{
			bm.m_MobAnimation.StopDanceAnimation();
		}
	}
}
