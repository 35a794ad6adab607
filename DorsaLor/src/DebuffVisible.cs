/*
 * Debuff that keeps a mob target always visible for its duration by reasserting visibility on
 * every update.
 */
using UnityEngine;

public class DebuffVisible : DebuffBase
{
	
	public DebuffVisible(float duration)
	: base()
	{
		SetDuration(duration);
	}

    public override void UpdateBuff(float deltaTime)
    {
        base.UpdateBuff(deltaTime);
		GameMobBase mob = m_Target as GameMobBase;
		if (mob != null)
		{	
			mob.MakeAlwaysVisible();
		}
    }
};
