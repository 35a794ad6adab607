/*
 * BuffAddHP heal-over-time with the eat icon that neither side can dispel. Attach and detach play
 * and stop the owner's eat animation when the owner is a GameMobBase.
 */
using UnityEngine;

public class BuffEating : BuffAddHP
{
	public BuffEating(float duration, int maxVal)
		: base(duration, maxVal)
	{
		m_IcoType = PrefabUnsorted.IcoBuffEat;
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
			bm.m_MobAnimation.PlayEatAnimation();
	}

	protected override void DetachAnimation()
	{
		base.DetachAnimation();
		GameMobBase bm = m_Parent as GameMobBase;
		if (bm != null)
		{
			bm.m_MobAnimation.StopEatAnimation();
		}
	}

}
