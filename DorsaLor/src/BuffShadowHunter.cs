/*
 * Counts how long its target goes without dealing damage other than through a buff, and at each
 * full period resets the count and adds a stealth buff lasting one period; listening and counting
 * run only where the game manager is responsible for decisions, and counting pauses while the
 * target is dead.
 */
using System.Collections.Generic;

/// <summary>
/// Passive archer talent: an archer that has dealt no damage for period seconds hides in the
/// shadows (stealth, broken by its next attack).
/// </summary>
public class BuffShadowHunter : BuffBase
{
	private float m_Period;

	private float m_TimeWithoutAttack;

	private BuffStealth m_Stealth;

	public BuffShadowHunter(float period)
	{
		m_Period = period;
		SetDuration(float.MaxValue);
		m_Passive = true;
		m_ShowIcon = false;
		m_IcoType = PrefabUnsorted.IcoArcherShadowHunter;
	}

	public override void AddBuff(List<BuffBase> buffList)
	{
		base.AddBuff(buffList);
		m_TimeWithoutAttack = 0f;
		if (GetGameManager().IsResponsibleForDecisions())
		{
			m_Target.AddDamageDealHandlerListener(DamageDeal);
		}
	}

	public override void RemoveBuff(List<BuffBase> buffList)
	{
		base.RemoveBuff(buffList);
		if (GetGameManager().IsResponsibleForDecisions())
		{
			m_Target.RemoveDamageDealHandlerListener(DamageDeal);
		}
	}

	private void DamageDeal(BaseObject target, ElementBase spell, int damage, byte flag)
	{
		// Damage dealt through a buff, such as a damage-over-time debuff, does not reset the
		// count.
		if (!(spell is BuffBase))
		{
			m_TimeWithoutAttack = 0f;
		}
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		if (!GetGameManager().IsResponsibleForDecisions() || m_Target.IsDead())
		{
			return;
		}
		m_TimeWithoutAttack += deltaTime;
		if (m_TimeWithoutAttack >= m_Period)
		{
			// Resetting re-adds stealth once per idle period, e.g. period 4 gives additions at 4 s
			// and 8 s.
			m_TimeWithoutAttack = 0f;
			// One stealth object is created on first use and reused for every later addition.
			if (m_Stealth == null)
			{
				m_Stealth = new BuffStealth(m_Period);
				m_Stealth.m_ParentSpell = this;
			}
			m_Target.AddBuff(m_Stealth);
		}
	}
}
