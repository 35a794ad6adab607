/*
 * Ice-road variant of the stacking slow that applies the freeze one stack before the maximum and
 * keeps the slow running afterwards.
 */
using UnityEngine;

public class DebuffSlowToStopIceRoad : DebuffSlowToStop
{

	public DebuffSlowToStopIceRoad ()
	{
	}

	public DebuffSlowToStopIceRoad (float slowDuration, float slowVal, float immoDuration) : base (slowDuration, slowVal, immoDuration)
	{
	}

	protected override void AddImmobilize ()
	{
		// For example, with a maximum of 4, the freeze is applied when stacks equal 3, and
		// StopBuff is not called.
		if (m_StacksCount == m_MaxStacksCount - 1 && m_MaxStacksCount > 1 && m_Freeze != null)
		{
			ApplyEffectOnTargetEnemy (m_Target);
		}
	}
}
