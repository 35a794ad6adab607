/*
 * An immunity buff that also speeds its target. Each update re-applies the speed bonus when the
 * target is a mob and silences the target again. Adding the buff silences the target, and on the
 * deciding side it removes the target from all targets.
 */
using System.Collections.Generic;
using DorsaLor.Mobs.Welrora.Sensor;

public class BuffElectricRush : BuffImmune
{
	protected readonly float m_IncSpeedVal;

	public BuffElectricRush(float duration, float incSpeedVal) : base(duration)
	{
		m_IncSpeedVal = incSpeedVal;
	}

	public override void UpdateBuff(float deltaTime)
	{
		base.UpdateBuff(deltaTime);

		GameMobBase targetGameMobBase = m_Target as GameMobBase;
		if (targetGameMobBase != null)
		{
			targetGameMobBase.SetVelocityBuffValue(m_IncSpeedVal);
		}

		m_Target.SilenceObject();
	}

	public override void AddBuff(List<BuffBase> buffList)
	{
		base.AddBuff(buffList);

		m_Target.SilenceObject(this);

		GameManager gm = GetGameManager();

		if (gm.IsResponsibleForDecisions())
		{
			gm.RemoveObjectFromAllTargets(m_Target);
		}
	}
}
