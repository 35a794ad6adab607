/*
 * Heals the target in ticks of m_Period seconds. The constructor's total is spread evenly across
 * the duration, and ticks run only on the side that makes decisions and only while the target is
 * below full hit points.
 */
using UnityEngine;

public class BuffAddHP : BuffBase
{
	float m_CurrentPassedTime;
	protected float m_Period = 1f;

	public BuffAddHP(float duration, int maxVal)
	{
		m_Damage = maxVal;
		SetDuration(duration);
		m_BuffType = BuffType.BuffAddHP;
	}

	public override void SetDuration(float duration)
	{
		base.SetDuration(duration);

		// Turns the total into a per-tick amount: with duration 10 and maxVal 50, m_Damage becomes
		// 50 * (1 / 10) = 5 per tick.
		m_PowerScale *= m_Period / duration;
		m_Damage = (int)(m_Damage * (m_Period / duration));
	}


	protected override int ApplyEffectOnTargetFriend(BaseObject target, byte flag = 0, ushort damageFromServer = 0)
	{
		int value = damageFromServer > 0 ? damageFromServer : m_Damage;
		target.AddHitPoints(this, ref flag, ref value, true);
		return value != 0 ? SyncEffectOnTargetFriend(target, flag, (ushort)value) : value;
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		if (GetGameManager().IsResponsibleForDecisions())
		{
			m_CurrentPassedTime += deltaTime;
			// The 0.1 margin lets a tick fire once 0.9 s have built up, and the loop catches up
			// when one frame spans several periods.
			while (m_CurrentPassedTime + 0.1f >= m_Period)
			{
				if (m_Target.HitPoints < m_Target.MaxHitPoints)
				{
					ApplyEffectOnTargetFriend(m_Target);
				}
				m_CurrentPassedTime -= m_Period;
			}
		}
	}

}
