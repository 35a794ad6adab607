/*
 * Damage-over-time debuff that turns a total damage into per-period ticks. The ticks are applied
 * on the side that makes decisions, and the total is rebuilt for the description text.
 */
using UnityEngine;


public class DebuffTakeDamage : DebuffBase
{
    private float m_CurrentPassedTime;
	/// <summary>
	/// Seconds between damage ticks.
	/// </summary>
	protected float m_Period = 1;
	
	
	public DebuffTakeDamage()
	{
		m_BuffType = BuffType.DebuffTakeDamage;
	}
	
	/// <summary>
	/// m_Damage must hold the total damage before this call, because it is scaled here and each
	/// further call scales it again. A total of 100 over 5 seconds with a period of 1 becomes 20
	/// per tick.
	/// </summary>
	public override void SetDuration(float duration)
	{
		base.SetDuration(duration);
		m_PowerScale *= (m_Period / duration);
		m_Damage = (int)(m_Damage * (m_Period / duration));
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		
		if(GetGameManager().IsResponsibleForDecisions())		
		{
			m_CurrentPassedTime += deltaTime;
		
			// The 0.1 tolerance lets a tick fire slightly early, and the loop catches up on long
			// frames. An accumulated 2.5 gives two ticks and leaves 0.5.
			while(m_CurrentPassedTime + 0.1f >= m_Period)
			{
				ApplyEffectOnTargetEnemy(m_Target, 0, 0);
				m_CurrentPassedTime -= m_Period;
			}
		}
	}
	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
        // Rebuilds the total from the per-tick value: 20 × 5 / 1 gives 100.
        int val = (int)(m_Damage * m_FullDuration / m_Period);
        loc = loc.Replace(DescriptionReplaceConstants.DAMAGE, val.ToString());

        loc = base.InsertParamsInLocalization (loc, player);
		return loc;
	}
}
