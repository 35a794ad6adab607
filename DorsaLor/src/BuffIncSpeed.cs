/*
 * Speed buff that pushes its speed value onto a mob target on every update while it lasts.
 */
using UnityEngine;

public class BuffIncSpeed : BuffBase 
{
    public float m_IncSpeedVal;
		
	public BuffIncSpeed(float duration, float incSpeedVal)
    {
        SetDuration(duration);
        m_IncSpeedVal = incSpeedVal;
    }
	
    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);
		
		GameMobBase mob = m_Target as GameMobBase;
		// Targets that are not mobs get no speed change.
		if (mob != null)
		{	
			mob.SetVelocityBuffValue(m_IncSpeedVal);
		}
    }
}
