/*
 * Damage-over-time debuff that also slows its mob target in proportion to its stack count. Damage
 * ticks once per second on the side that makes decisions, and the slow is applied on every side.
 */
using UnityEngine;

public class DebuffTakeDamageAndSlowdown : DebuffBase
{
    private float m_CurrentPassedTime;
    private const float m_Period = 1;
	protected float m_SlowVal;
	
	
	public DebuffTakeDamageAndSlowdown(float damage, float duration, float slowdownValue)
		
	{
		// The total damage is spread per second before SetDuration runs. For example, 30 over 3
		// seconds gives 10 per tick.
		m_Damage = (int)(damage * (1.0f / duration));
		
		SetDuration(duration);
		
		m_BuffType = BuffType.DebuffSlowDown;
		
		m_SlowVal = slowdownValue;
		
		m_DamageType = DamageType.Physic;
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);
		
		
		if(GetGameManager().IsResponsibleForDecisions())		
		{
			m_CurrentPassedTime += deltaTime;
		
			// The 0.1 tolerance lets a tick fire slightly early, and the loop applies several
			// ticks after a long frame.
			while(m_CurrentPassedTime + 0.1f >= m_Period)
			{
				
				ApplyEffectOnTargetEnemy(m_Target, 0, 0);
				m_CurrentPassedTime -= m_Period;
			}
		}
		
		GameMobBase mob = m_Target as GameMobBase;
		
		if(mob != null)
		{	
			// The slow grows with stacks: 2 stacks of 0.2 request 0.4.
			mob.SetVelocityDebuffValue(m_StacksCount * m_SlowVal);
		}
	}
	public override string InsertParamsInLocalization(string loc, GamePlayer player)
	{
        int val = (int)(m_Damage * m_FullDuration / m_Period);
        loc = loc.Replace(DescriptionReplaceConstants.DAMAGE, val.ToString());

        // The slow fraction is shown as a whole percent, so 0.25 becomes 25.
        val = (int)(m_SlowVal * 100);
		loc = loc.Replace(DescriptionReplaceConstants.EFFECTVALUE, val.ToString());

        loc = base.InsertParamsInLocalization (loc, player);
		return loc;
	}
}
